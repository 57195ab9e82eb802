// 상점 상품 분류 (ResShop.Category). ShopUI 의 탭 번호와 같다.
public enum ES_CATEGORY
{
    ES_CATEGORY_KEY = 0,
    ES_CATEGORY_GOLD = 1,
    ES_CATEGORY_ITEM = 2,
    ES_CATEGORY_CASH = 5,
}
