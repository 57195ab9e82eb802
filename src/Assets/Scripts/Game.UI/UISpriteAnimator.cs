using UnityEngine;

/// <summary>
/// 스프라이트 프레임 애니메이션 (초월 표시 등). namePrefix + 번호(0 부터 frameCount - 1) 의 스프라이트를
/// 초당 framesPerSecond 장씩 돌려 보여준다. namePrefix 를 바꾸면 처음 프레임부터 다시 돈다.
/// </summary>
public class UISpriteAnimator : MonoBehaviour
{
	public int frameCount = 1;
	public int framesPerSecond = 20;
	public bool loop = true;

	UISprite mSprite;
	string mPrefix = string.Empty;
	int mFrame = 0;
	float mDelta = 0f;
	bool mPlaying = true;

	public string namePrefix
	{
		get { return mPrefix; }
		set
		{
			if (mPrefix == value)
				return;
			mPrefix = value;
			ResetToBeginning();
		}
	}

	UISprite sprite
	{
		get
		{
			if (mSprite == null)
				mSprite = GetComponent<UISprite>();
			return mSprite;
		}
	}

	public void ResetToBeginning()
	{
		mFrame = 0;
		mDelta = 0f;
		mPlaying = true;
		UpdateSprite();
	}

	void OnEnable()
	{
		ResetToBeginning();
	}

	void Update()
	{
		if (mPlaying == false || frameCount <= 1 || framesPerSecond <= 0)
			return;

		mDelta += Time.deltaTime;
		float rate = 1f / framesPerSecond;
		while (mDelta >= rate)
		{
			mDelta -= rate;
			if (mFrame + 1 >= frameCount)
			{
				if (loop == false)
				{
					mPlaying = false;
					break;
				}
				mFrame = 0;
			}
			else
			{
				mFrame++;
			}
		}
		UpdateSprite();
	}

	void UpdateSprite()
	{
		if (sprite != null)
			sprite.spriteName = mPrefix + mFrame;
	}
}
