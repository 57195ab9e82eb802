
/// <summary>
/// Adds no parameters or reply handling of its own: every override defers to WebProtocol, so it
/// behaves exactly as the base class.
/// </summary>
public class WebProtocol_Default : WebProtocol
{
    public WebProtocol_Default()
    {
    }

    protected override void Reset()
    {
        base.Reset();
    }

    protected override void Completed(bool bError, string result)
    {
        base.Completed(bError, result);
    }

    public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
    {
        return base.Request(InOnSucceed, InOnFailed);
    }
}
