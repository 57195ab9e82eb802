/*
 * Stores a float through Utility.SSSGGG rather than directly. The value setter passes rand, key,
 * key1, key3, key5, encryptedValue, realValue and the new value by reference to SSSF, and the
 * getter reads it back through GGGF together with Tag. Each subclass routes value through its own
 * SSSGGG pair and adds public string fields. CryptoBigDoubleWithString declares a separate double
 * value that uses encryptedValue2. ReassignValue runs the setter again from the public plain
 * fields, so those fields must be filled before it is called.
 */
using UnityEngine;
using System;

public class CryptoFloat
{
	protected string Tag;

	protected int key;
	protected int key2;
	protected int key1;
	protected int key3;

	protected int encryptedValue;
	
	protected int key4;

	public float realValue;

	protected System.Random rand = new System.Random();

	protected int key5;

	protected string gkifejigdf = "dfjioioirg e";
	protected string gkifdf = "dfoirg e";
	protected string gkifejig = "dfjiojakngioirg e";

	public CryptoFloat(string InTag)
	{
		Tag = InTag;
		// Next excludes its upper bound, so each key lies between 125368 and 988151.
		key2 = rand.Next(125368, 988152);
		key3 = rand.Next(125368, 988152);
		key4 = rand.Next(125368, 988152);
		// This is a virtual call, so in a subclass that overrides value, that subclass's setter
		// runs from inside the base constructor.
		value = 0.0f;
	}

	public bool IsVaild
	{
		get
		{
			// Only a positive encryptedValue counts as valid; zero or negative does not. For
			// CryptoBigDoubleWithString this still checks the base field, not encryptedValue2.
			return (encryptedValue > 0 ? true : false);
		}
	}
	public virtual float value//자식에서 오버라이드를 하기 위해서 virtual을 추가했습니다. 
	{
		set
		{
			Utility.SSSGGG.SSSF(	ref rand		, 
			                     ref key		, 
			                     ref key1		, 
			                     ref key3		, 
			                     ref key5		, 
			                     ref encryptedValue, 
			                     ref realValue	, 
			                     ref value   	);
		}
		
		get
		{
			return Utility.SSSGGG.GGGF(	ref rand		, 
			                            ref key		, 
			                            ref key1		, 
			                            ref key3		, 
			                            ref key5		, 
			                            ref encryptedValue	, 
			                            ref realValue		, 
			                            Tag				);
		}
	}

	public virtual void ReassignValue() 
	{
		value = realValue; 
	}//로드후 CryptoFloatWithString을 위해 재정의하기위해서 virtual을 추가했습니다. 
}

public class CryptoBigFloatWithString : CryptoFloat
{
	public string realString;
	public string realDecimal;

	public CryptoBigFloatWithString(string InTag) : base(InTag){}

	/// <summary>
	/// This class does not override ReassignValue, so the base version passes realValue into this
	/// setter.
	/// </summary>
	public override float value
	{
		set
		{
			Utility.SSSGGG.SSSBF(	ref rand		, 
			                     ref key		, 
			                     ref key1		, 
			                     ref key3		, 
			                     ref key5		, 
			                     ref encryptedValue, 
			                     ref realString, 
			                     ref realDecimal, 
			                     Tag			, 
			                     ref value   	);
		}
		
		get
		{
			return Utility.SSSGGG.GGGBF(	ref rand		, 
			                            ref key		, 
			                            ref key1		, 
			                            ref key3		, 
			                            ref key5		, 
			                            ref encryptedValue	, 
			                            ref realString		, 
			                            ref realDecimal		, 
			                            Tag				);
		}
	}
}

public class CryptoBigDoubleWithString : CryptoFloat
{
	public string realString;
	public string realDecimal;
	private long encryptedValue2 = 0;
	
	public CryptoBigDoubleWithString(string InTag) : base(InTag){}
	
	/// <summary>
	/// This property hides the base float value rather than overriding it. Through a CryptoFloat
	/// reference, including the base constructor's zero assignment, the float property and
	/// encryptedValue are used instead.
	/// </summary>
	public double value
	{
		set
		{
			Utility.SSSGGG.SSSBF2(	ref rand		, 
			                     ref key		, 
			                     ref key1		, 
			                     ref key3		, 
			                     ref key5		, 
			                     ref encryptedValue2, 
			                     ref realString, 
			                     ref realDecimal, 
			                     Tag			, 
			                     ref value   	);
		}
		
		get
		{
			return Utility.SSSGGG.GGGBF2(	ref rand		, 
			                            ref key		, 
			                            ref key1		, 
			                            ref key3		, 
			                            ref key5		, 
			                            ref encryptedValue2	, 
			                            ref realString		, 
			                            ref realDecimal		, 
			                            Tag				);
		}
	}
}

public class CryptoFloatWithString : CryptoFloat
{
	public string realString;
	 
	 public CryptoFloatWithString(string InTag) : base(InTag){}

	public override float value
	{
		set
		{
			Utility.SSSGGG.SSSFS(	ref rand		, 
			                     ref key		, 
			                     ref key1		, 
			                     ref key3		, 
			                     ref key5		, 
			                     ref encryptedValue, 
			                     ref realString, 
			                     Tag			, 
			                     ref value   	);
		}
		
		get
		{
			return Utility.SSSGGG.GGGFS(	ref rand		, 
			                            ref key		, 
			                            ref key1		, 
			                            ref key3		, 
			                            ref key5		, 
			                            ref encryptedValue	, 
			                            ref realString		, 
			                            Tag				);
		}
	}


	/// <summary>
	/// float.Parse throws if realString is null or not a number, and it reads the decimal separator
	/// using the current culture.
	/// </summary>
	public override void ReassignValue() { value = float.Parse(realString); }
}
