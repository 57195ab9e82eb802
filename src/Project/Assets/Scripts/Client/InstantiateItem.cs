using UnityEngine;

// ScrollGridsView 가 그리드 하나를 (새로 만들거나 다시 써서) 채울 때 부른다: 그리드가 보여줄 항목 번호 범위와 그리드.
public delegate void InstantiateItem(int startItemIndex, int endItemIndex, GameObject grid, bool IsCreatedNew);
