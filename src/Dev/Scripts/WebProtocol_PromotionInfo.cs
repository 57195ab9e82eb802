/*
 * An empty WebProtocol subclass; all behaviour comes from the base.
 */
using UnityEngine;

public class WebProtocol_PromotionInfo : WebProtocol
{
    public WebProtocol_PromotionInfo()
    {
    }
}
