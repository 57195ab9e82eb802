/*
 * Collects purchase fields step by step and turns them into a Purchase. The purchase type is fixed
 * when the builder is created. Each With method sets fields and returns the same builder, so calls
 * can be chained. Build is private, so the only way to get a Purchase is the implicit conversion,
 * for example by assigning a builder to a Purchase variable.
 */
namespace AdFresca
{
    public class PurchaseBuilder {

        /// <summary>
        /// The purchase type is fixed here and cannot be changed later.
        /// </summary>
        public PurchaseBuilder(Purchase.Type PurchaseType) {
            this.PurchaseType = PurchaseType;
        }
        
        public Purchase.Type PurchaseType {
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
        
        /// <summary>
        /// Returns this builder to allow chaining. A later call overwrites an earlier value.
        /// </summary>
        public PurchaseBuilder WithItemId(string ItemId) {
            this.ItemId = ItemId;
            return this;
        }
        
        public PurchaseBuilder WithItemName(string ItemName) {
            this.ItemName = ItemName;
            return this;
        }
        
        public PurchaseBuilder WithCurrencyCode(string CurrencyCode) {
            this.CurrencyCode = CurrencyCode;
            return this;
        }

        public PurchaseBuilder WithPrice(double Price) {
            this.Price = Price;
            return this;
        }

        public PurchaseBuilder WithPurchaseDate(System.Nullable<System.DateTime> PurchaseDate) {
            this.PurchaseDate = PurchaseDate;
            return this;
        }

        /// <summary>
        /// All three receipt fields are set together. Passing null for any of them stores null.
        /// </summary>
        public PurchaseBuilder WithReceipt(string OrderId, string ReceiptData, string Signature) {
            this.OrderId = OrderId;
            this.ReceiptData = ReceiptData;
            this.Signature = Signature;
            return this;
        }

#pragma warning disable 0612
        /// <summary>
        /// This method fills in the default currency and copies the fields into a new Purchase. It
        /// changes this builder's own CurrencyCode when the default applies.
        /// </summary>
        private Purchase Build() {
            // Because ACTUAL_ITEM has the same value as HARD_ITEM, this branch runs for every
            // hard-item purchase. For example, a HARD_ITEM builder with CurrencyCode "" or null
            // ends up with "USD", while SOFT_ITEM keeps whatever was set.
            if (this.PurchaseType == Purchase.Type.ACTUAL_ITEM) {
                if (this.CurrencyCode == null || this.CurrencyCode.Length == 0) {
                    this.CurrencyCode = Purchase.CURRENCY_CODE_USD;
                }
            }
            
            return new Purchase(this.PurchaseType, this.ItemId, this.ItemName, this.CurrencyCode, this.Price, this.PurchaseDate, this.OrderId, this.ReceiptData, this.Signature);
        }
#pragma warning restore 0612
        
        /// <summary>
        /// The conversion runs Build each time it happens, so converting the same builder twice
        /// gives two separate Purchase objects.
        /// </summary>
        public static implicit operator Purchase(PurchaseBuilder pb) {
            return pb.Build();
        }
        
    }
}
