using System;

/// <summary>
/// PosLog 대상 프로토콜 표시 (표시만 한다).
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public class PosLogProtocolAttribute : Attribute
{
}
