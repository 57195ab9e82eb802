// PopupUI_Tutorial2.CheckOpen 의 결과: All (0) 은 모두 열림, 그 밖은 열리는 맵 번호.
public class TutorialResult
{
    public const int All = 0;
}
