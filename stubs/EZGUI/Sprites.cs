// Stand-in for the EZ GUI library (Above and Beyond Software): sprites (SpriteRoot, SpriteBase, PackedSprite)
// holding frame animations (UVAnimation) that play with game time. Nothing is drawn: a sprite keeps its
// current animation and frame.
using UnityEngine;

// A sprite animation: a number of frames shown at a frame rate, played once (loopCycles 0),
// repeated loopCycles more times, or forever (loopCycles -1).
[System.Serializable]
public class UVAnimation
{
	public string name = "";
	public int frameCount = 1;
	public float framerate = 15f;
	public int loopCycles = 0;

	public UVAnimation() { }
	public UVAnimation(string name, int frameCount, float framerate = 15f, int loopCycles = 0)
	{
		this.name = name; this.frameCount = frameCount; this.framerate = framerate; this.loopCycles = loopCycles;
	}

	public int GetFrameCount() { return frameCount; }
}

public class SpriteRoot : MonoBehaviour
{
	// Overridable Unity messages (EZ GUI's sprites and controls override them).
	protected virtual void OnEnable() { }
	public virtual void OnDestroy() { }
}

public class SpriteBase : SpriteRoot
{
	public UVAnimation[] animations = new UVAnimation[0];
	public int defaultAnim = 0;          // the animation shown (and played if playAnimOnStart) at start
	public bool playAnimOnStart = false;

	protected UVAnimation curAnim;
	protected int curAnimIndex;
	protected int curFrame;
	protected bool animating;
	private float m_frame_time;
	private int m_cycles_done;

	protected virtual void Start()
	{
		if (playAnimOnStart)
		{
			PlayAnim(defaultAnim);
		}
	}

	public void PlayAnim(int index)
	{
		if (animations == null || index < 0 || index >= animations.Length || animations[index] == null)
		{
			return;
		}
		curAnimIndex = index;
		curAnim = animations[index];
		curFrame = 0;
		m_frame_time = 0f;
		m_cycles_done = 0;
		animating = true;
	}

	public void StopAnim() { animating = false; }

	public bool IsAnimating() { return animating; }

	// true plays the current animation from its start; false pauses it
	public bool Animating
	{
		get { return animating; }
		set { if (value) PlayAnim(curAnimIndex); else animating = false; }
	}

	public UVAnimation GetCurAnim()
	{
		if (curAnim == null && animations != null && defaultAnim >= 0 && defaultAnim < animations.Length)
		{
			curAnimIndex = defaultAnim;
			curAnim = animations[defaultAnim];
		}
		return curAnim;
	}

	public void SetCurFrame(int index)
	{
		UVAnimation anim = GetCurAnim();
		if (anim != null)
		{
			curFrame = Mathf.Clamp(index, 0, Mathf.Max(0, anim.GetFrameCount() - 1));
			m_frame_time = 0f;
		}
	}

	protected virtual void Update()
	{
		if (!animating || curAnim == null || curAnim.framerate <= 0f)
		{
			return;
		}
		float frame_length = 1f / curAnim.framerate;
		m_frame_time += Time.deltaTime;
		while (animating && m_frame_time >= frame_length)
		{
			m_frame_time -= frame_length;
			if (curFrame + 1 < curAnim.GetFrameCount())
			{
				curFrame++;
			}
			else if (curAnim.loopCycles < 0 || m_cycles_done < curAnim.loopCycles)
			{
				m_cycles_done++;
				curFrame = 0;
			}
			else
			{
				animating = false; // ends on its last frame
			}
		}
	}
}

public class PackedSprite : SpriteBase
{
}
