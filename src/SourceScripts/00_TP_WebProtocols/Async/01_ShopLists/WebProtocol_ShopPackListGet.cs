/// <summary>
/// Empty protocol type that adds nothing to WebProtocol.
/// </summary>
public class WebProtocol_ShopPackListGet : WebProtocol
{
	public
	WebProtocol_ShopPackListGet()
	{
		
	}
}
