/*
 * Shows a timed tooltip with one or two title and description pairs over one shared background
 * sized to the printed text. ShowTooltip and ShowTooltip2 set the text, stack each title above its
 * description, size the background and set HideTime. Update keeps full alpha until the last 0.3
 * seconds, fades everything out, then calls Hide. Start hides the object at once, and the second
 * pair is optional: ShowTooltip2 falls back to the single form when Title2 is absent or title2 is
 * empty.
 */
using UnityEngine;

public class TooltipWithTitle : MonoBehaviour {
	UISprite Background;		// 여기서 크기 조절 합니다.
	UILabel Title;
	enum EShowType
	{
		OneTooltip,
		TwoTooltip,
	};
	private UILabel Title2;
	UILabel Desc;
	private UILabel Desc2;
	/// <summary>
	/// Time.time at which to hide; -1 means idle and makes Update return at once.
	/// </summary>
	float HideTime;
	/// <summary>
	/// Tells Update whether the second pair must fade along with the first.
	/// </summary>
	EShowType ShowType;
	void Awake()
	{
		Background = transform.FindChild("Background").GetComponent<UISprite>();
		Title = transform.FindChild("Title").GetComponent<UILabel>();
		Desc = transform.FindChild("Desc").GetComponent<UILabel>();
		Transform Title2Obj = transform.FindChild("Title2");
		if (Title2Obj != null)
		{
			Title2 = Title2Obj.GetComponent<UILabel>();
		}
		Transform Desc2Obj = transform.FindChild("Desc2");
		if (Desc2Obj != null)
		{
			Desc2 = Desc2Obj.GetComponent<UILabel>();
		}
		// All widgets start transparent so nothing shows before the first call.
		Title.alpha = 0;
		Desc.alpha = 0;
		Background.alpha = 0;
		if (Title2 != null)
		{
			Title2.alpha = 0;
		}
		if (Desc2 != null)
		{
			Desc2.alpha = 0;
		}
	}
	public void ShowTooltip(string title, string desc, float fDuration = 3f, float fLineSpacing = 4f)
	{
		ShowType = EShowType.OneTooltip;
		// Hides a second pair left visible by an earlier two-pair tooltip.
		if (Title2 != null)
		{
			Title2.alpha = 0;
		}
		if (Desc2 != null)
		{
			Desc2.alpha = 0;
		}

		Title.alpha = 1;
		Desc.alpha = 1;
		Background.alpha = 1;

		// 여백 사이즈
		Vector2 DefaultPadding = new Vector2(8f, 6f);

		// Desc를 먼저 Resize해서 수치를 추출해놓습니다.
		Desc.width = (int)(300f / Desc.gameObject.transform.localScale.x);
		// Text over 30 characters wraps at the fixed width and grows in height; shorter text is
		// laid out freely, and the width is divided by the label's scale so its on-screen width is
		// 300.
		if (desc.Length > 30)
		{
			Desc.overflowMethod = UILabel.Overflow.ResizeHeight;
		}
		else
		{
			Desc.overflowMethod = UILabel.Overflow.ResizeFreely;
		}
		Title.text = title;

		Desc.text = desc;

		float _BackgroundWidth = 1.0f;
		float _BackgroundHeight = 1.0f;

		// printedSize is in the label's own units, so it is multiplied by the label's scale to
		// match the background's units.
		Vector2 TitleSize = Title.printedSize;
		Vector2 DescSize = Desc.printedSize;
		TitleSize.x *= Title.gameObject.transform.localScale.x;
		TitleSize.y *= Title.gameObject.transform.localScale.y;
		DescSize.x *= Desc.gameObject.transform.localScale.x;
		DescSize.y *= Desc.gameObject.transform.localScale.y;

		Vector3 TitlePos = Title.transform.localPosition;
		// The title's y is the top of the description plus padding: description at y 10 with
		// height 40 gives a title at y 56.
		TitlePos.y = DescSize.y + Desc.transform.localPosition.y + DefaultPadding.y;
		Title.transform.localPosition = TitlePos;
		Vector3 DescPos = Desc.transform.localPosition;
		DescPos.x = TitlePos.x;
		Desc.transform.localPosition = DescPos;

		if (TitleSize.x < DescSize.x)
		{
			_BackgroundWidth = DescSize.x;
		}
		else
		{
			_BackgroundWidth = TitleSize.x;
		}
		// Height sums both labels, the line spacing and top and bottom padding; width is the wider
		// label plus both side paddings: title 120x20 and description 200x40 with spacing 4 give
		// 216x76.
		_BackgroundHeight = TitleSize.y + DescSize.y + fLineSpacing + (DefaultPadding.y * 2);
		_BackgroundWidth += DefaultPadding.x * 2;

		Background.width = Mathf.RoundToInt(_BackgroundWidth);
		Background.height = Mathf.RoundToInt(_BackgroundHeight);

		if (gameObject.activeSelf == false)
		{
			gameObject.SetActive(true);
		}

		HideTime = Time.time + fDuration;
	}
    public void ShowTooltip2(string title, string desc, string title2, string desc2, float fDuration = 3f, float fLineSpacing = 4f)
    {
    	// Without a second title or its label, the single-pair layout is used.
    	if (string.IsNullOrEmpty(title2) || Title2 == null)
    	{
    		ShowTooltip(title,desc,fDuration,fLineSpacing);
    		return;
    	}
    	ShowType = EShowType.TwoTooltip;
    	Title.alpha = 1;
    	Desc.alpha = 1;
    	Background.alpha = 1;
    
    	// 여백 사이즈
    	Vector2 DefaultPadding = new Vector2(8f, 6f);
    
    	// Desc를 먼저 Resize해서 수치를 추출해놓습니다.
    	int newWidth = (int)(300f / Mathf.Max(Desc.transform.localScale.x,Desc2.transform.localScale.x));
    	// Both descriptions use the larger scale, so neither exceeds 300 on screen and both wrap
    	// at the same width.
    	Desc.width = newWidth;
    	Desc2.width = newWidth;
    	if (desc.Length > 30)
    	{
    		Desc.overflowMethod = UILabel.Overflow.ResizeHeight;
    		Desc2.overflowMethod = UILabel.Overflow.ResizeHeight;
    	}
    	else
    	{
    		Desc.overflowMethod = UILabel.Overflow.ResizeFreely;
    		Desc2.overflowMethod = UILabel.Overflow.ResizeFreely;
    	}
    	Title.text = title;
    	Title2.text = title2;
    
    	Desc.text = desc;
    	Desc2.text = desc2;
    
    	float _BackgroundWidth = 1.0f;
    	float _BackgroundHeight = 1.0f;
    
    	Vector2 TitleSize = Title.printedSize;
    	Vector2 DescSize = Desc.printedSize;
    	TitleSize.x *= Title.transform.localScale.x;
    	TitleSize.y *= Title.transform.localScale.y;
    	DescSize.x *= Desc.transform.localScale.x;
    	DescSize.y *= Desc.transform.localScale.y;
    
    	Vector3 TitlePos = Title.transform.localPosition;
    	TitlePos.y = DescSize.y + Desc.transform.localPosition.y + DefaultPadding.y;
    	Title.transform.localPosition = TitlePos;
    	Vector3 DescPos = Desc.transform.localPosition;
    	DescPos.x = TitlePos.x;
    	Desc.transform.localPosition = DescPos;
    
    	if (TitleSize.x < DescSize.x)
    	{
    		_BackgroundWidth = DescSize.x;
    	}
    	else
    	{
    		_BackgroundWidth = TitleSize.x;
    	}
    	_BackgroundHeight = TitleSize.y + DescSize.y + fLineSpacing + (DefaultPadding.y * 2);
    	_BackgroundWidth += DefaultPadding.x * 2;
    
    
    	// 2번째 추가 위치
    	Vector3 Desc2Pos = Desc2.transform.localPosition;
    	Desc2Pos.x = TitlePos.x;
    	// The second pair stacks above the first: Desc2 sits above the first title's top plus
    	// padding, and Title2 above Desc2.
    	Desc2Pos.y = TitleSize.y + Title.transform.localPosition.y + DefaultPadding.y;
    	Desc2.transform.localPosition = Desc2Pos;
    
    	// 2번째 Title 크기
    	float _Background2Width = 1.0f;
    	float _Background2Height = 1.0f;
    
    	TitleSize = Title2.printedSize;
    	DescSize = Desc2.printedSize;
    	TitleSize.x *= Title2.transform.localScale.x;
    	TitleSize.y *= Title2.transform.localScale.y;
    	DescSize.x *= Desc2.transform.localScale.x;
    	DescSize.y *= Desc2.transform.localScale.y;
    
    	TitlePos = Title2.transform.localPosition;
    	TitlePos.y = DescSize.y + Desc2.transform.localPosition.y + DefaultPadding.y;
    	Title2.transform.localPosition = TitlePos;
    
    	if (TitleSize.x < DescSize.x)
    	{
    		_Background2Width = DescSize.x;
    	}
    	else
    	{
    		_Background2Width = TitleSize.x;
    	}
    	_Background2Height = TitleSize.y + DescSize.y + fLineSpacing + (DefaultPadding.y * 2);
    	_Background2Width += DefaultPadding.x * 2;
    
    	// Width is taken from the wider pair and the heights of both pairs are added.
    	Background.width = Mathf.RoundToInt(Mathf.Max(_BackgroundWidth, _Background2Width));
    	Background.height = Mathf.RoundToInt(_BackgroundHeight + _Background2Height + 2f);	// 2는 여유값.
    
    	if (gameObject.activeSelf == false)
    	{
    		gameObject.SetActive(true);
    	}
    
    	HideTime = Time.time + fDuration;
    }

	void Hide()
	{
		HideTime = -1;
		gameObject.SetActive(false);
	}

	void Start()
	{
		Hide();
	}

	void Update()
	{
		if (HideTime < 0)
		{
			return;
		}
		if (HideTime < Time.time)
		{
			Hide();
		}
		else
		{
			// Alpha is the time left, capped at 0.3, divided by 0.3: it stays 1 until the last 0.3
			// seconds, and 0.15 s left gives 0.5.
			float _Alpha = Mathf.Clamp(HideTime - Time.time, 0, 0.3f) / 0.3f;
			Title.alpha = _Alpha;
			Desc.alpha = _Alpha;
			if (ShowType == EShowType.TwoTooltip)
			{
				Title2.alpha = _Alpha;
				Desc2.alpha = _Alpha;
			}
			Background.alpha = _Alpha;
		}
	}
}
