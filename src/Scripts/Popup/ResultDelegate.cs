// 팝업을 닫을 때 확인(true) / 취소(false) 를 알려주는 콜백.
public delegate void ResultDelegate(bool bResult);
