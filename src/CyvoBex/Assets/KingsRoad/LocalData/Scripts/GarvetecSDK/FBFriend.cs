// 페이스북 친구 : 게임을 하는 친구와 초대할 수 있는 친구 (FacebookHandler 가 그래프 API 에서 읽는다).
public class FBFriend
{
    public string id = string.Empty;
    public string nickname = string.Empty;
    public string profileImageUrl = string.Empty;
}
