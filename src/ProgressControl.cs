/*
 * Shows a time-based star meter during play. Init resets the stars and the bar, subscribes once to
 * the controller's time updates, and reads the level's time limits. The three-star limit is
 * TimeMileStone and the two-star limit is 1.2 times it. Each time update dims star rows as limits
 * pass and shortens the bar.
 */
using UnityEngine;

public class ProgressControl : MonoBehaviour 
{
	/// <summary>
	/// The flag is static, so after the first Init no later instance subscribes its own handler.
	/// </summary>
	static bool registTimer = false;
	public tk2dTextMesh txtCond3;
	public tk2dTextMesh txtCond2;

	public tk2dSlicedSprite progress;

	float cond3 = 0.0f;
	float cond2 = 0.0f;

	public tk2dSprite[] sprStars3;
	public tk2dSprite[] sprStars2;
	public tk2dSprite[] sprStars1;

	// Use this for initialization
	void Start()
	{

	}

	void HideStars(tk2dSprite[] stars, bool hide = true)
	{
		foreach(tk2dSprite star in stars)
		{
			// A dimmed star gets the "top_star_d" sprite at half alpha.
			star.SetSprite(hide ? "top_star_d" : "top_star_n");

			if(hide)
			{
				star.color = new Color(1, 1, 1, 0.5f);
			}
			else
			{
				star.color = Color.white;
			}
		}
	}

	public void Init(UIController controller)
	{
		HideStars(sprStars3, false);
		HideStars(sprStars2, false);
		HideStars(sprStars1, false);

		SetProgress(1.0f);

		if(!registTimer)
		{
			controller.onTimeChanged += OnTimeChanged;
			registTimer = true;
		}
		cond3 = controller.GetMahjong.CurrentLevel.TimeMileStone;
		// A milestone of 100 gives cond2 = 120.
		cond2 = controller.GetMahjong.CurrentLevel.TimeMileStone * 1.2f;

		txtCond3.text = CommonFunc.FloatToTimeFormat(cond3);
		txtCond2.text = CommonFunc.FloatToTimeFormat(cond2);
	}

	void CheckStar(float currentTime)
	{
		if(currentTime > cond3 && currentTime <= cond2)
		{
			HideStars(sprStars3);
		}
		else if(currentTime > cond2)
		{
			HideStars(sprStars3);
			HideStars(sprStars2);			
		}
	}

    void OnTimeChanged(float _playTime)
    {
        float t = _playTime;
		CheckStar(t);

        // With cond3 100 and cond2 120, x3Area is 20 and x2Area 40. At t = 110, p = 0.5 and the
        // bar is 0.75. At t = 140, p = 0.5 and the bar is 0.25. From t = 160 on, Mathf.Lerp clamps
        // to 0.
        float x3Area = cond2 - cond3;

        float x2Area = x3Area * 2.0f;

        if (t <= cond3)
        {            
            SetProgress(1.0f);
        }
        else if (t > cond3 && t <= cond2)
        {
            float p = (cond2 - t) / x3Area;
            SetProgress(Mathf.Lerp(0.5f, 1f, p));
        }
        else if (t > cond2)
        {            
            float p = (t - cond2) / x2Area;
            SetProgress(Mathf.Lerp(0.5f, 0f, p));
        }
    }

	//0.0f ~ 1.0f
	public void SetProgress(float t)
	{		
		// Full progress is 200 wide, and the width never goes below 17.
		progress.dimensions = new Vector2(Mathf.Max(17, t * 200), 17.28f);
	}
}
