// ScreenChanger 가 화면을 켜고 끌 때 (ActiveDelegate) 와 페이드가 끝났을 때 (CompletedDelegate) 부르는 콜백.
public delegate void ActiveDelegate(bool bActive);

public delegate void CompletedDelegate();
