/// <summary>
/// Request for "sendrank?". Only name is URL-escaped, with null sent as empty, so id "a", score 10,
/// name "Bo B" and image_id 2 give "id=a&amp;score=10&amp;name=Bo%20B&amp;image_id=2".
/// </summary>
public class SendScorePktReq : HttpPacketBase
{
    public string id;
    public int score;
    public string name;
    public int image_id;

    public SendScorePktReq()
    {
        this.action_ = "sendrank?";
    }

    public override string GetRequire()
    {
        return "id=" + id + "&score=" + score + "&name=" + System.Uri.EscapeDataString(name ?? "") + "&image_id=" + image_id;
    }
}
