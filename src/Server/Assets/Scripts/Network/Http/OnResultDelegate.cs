// WebProtocol.httpPost 가 응답을 받았을 때 (bError, 받은 문자열) 로 부르는 콜백.
public delegate void OnResultDelegate(bool bError, string result);
