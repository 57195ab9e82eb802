/*
 * Holds the details of one purchase so it can be sent to the plugin as JSON. Values are set only
 * through the constructor, usually by way of a PurchaseBuilder, and cannot be changed afterwards.
 * ToString serialises the object with the LitJson JsonMapper, and AndroidPlugin.LogPurchase sends
 * that string.
 */
using LitJson;

namespace AdFresca
{
    public class Purchase {
        
        /// <summary>
        /// PurchaseBuilder falls back to this code when a hard-item purchase has no currency.
        /// </summary>
        public static readonly string CURRENCY_CODE_USD = "USD";
        
        /// <summary>
        /// The deprecated names alias the current ones. ACTUAL_ITEM equals HARD_ITEM (1) and
        /// VIRTUAL_ITEM equals SOFT_ITEM (2), so the code cannot tell an alias from its target.
        /// </summary>
        public enum Type
        {
            #pragma warning disable 0612
            [System.Obsolete("Deprecated: Use HARD_ITEM")]
            ACTUAL_ITEM = Purchase.Type.HARD_ITEM,
            [System.Obsolete("Deprecated: Use SOFT_ITEM")]
            VIRTUAL_ITEM = Purchase.Type.SOFT_ITEM,
            #pragma warning restore 0612
            HARD_ITEM = 1,
            SOFT_ITEM = 2
        }
        
        public enum DiscountType
        {
            DISCOUNTED_TYPE_NONE = 0,
            DISCOUNTED_TYPE_PRICE = 1,
            DISCOUNT_TYPE_RATE = 2
        }
        
        public Purchase() {
        }
        
        /// <summary>
        /// Promotion fields are not parameters here. They keep their defaults, DISCOUNTED_TYPE_NONE
        /// (0) and 0.0.
        /// </summary>
        public Purchase(Type PurchaseType, 
                        string ItemId,
                        string ItemName,
                        string CurrencyCode,
                        double Price,
                        System.Nullable<System.DateTime> PurchaseDate,
                        string OrderId,
                        string ReceiptData,
                        string Signature
        ) {
            this.PurchaseType = PurchaseType;
            this.ItemId = ItemId;
            this.ItemName = ItemName;
            this.CurrencyCode = CurrencyCode;
            this.Price = Price;
            this.PurchaseDate = PurchaseDate;
            this.OrderId = OrderId;
            this.ReceiptData = ReceiptData;
            this.Signature = Signature;
        }

        /// <summary>
        /// The private setters mean only this class's constructors assign the values.
        /// </summary>
        public Type PurchaseType {
            get;
            private set;
        }
        
        public string ItemId {
            get;
            private set;
        }
        
        public string ItemName {
            get;
            private set;
        }
        
        public string CurrencyCode {
            get;
            private set;
        }
        
        public double Price {
            get;
            private set;
        }
        
        public System.Nullable<System.DateTime> PurchaseDate {
            get;
            private set;
        }
        
        public string OrderId {
            get;
            private set;
        }
        
        public string ReceiptData {
            get;
            private set;
        }
        
        public string Signature {
            get;
            private set;
        }
        
        public DiscountType PromotionDiscountType {
            get;
            private set;
        }
        
        public double PromotionDiscountRate {
            get;
            private set;
        }
        
        /// <summary>
        /// The whole object is serialised to JSON text, and LogPurchase passes that text to Java.
        /// </summary>
        public override string ToString() {
            return JsonMapper.ToJson(this);
        }
        
    }
}
