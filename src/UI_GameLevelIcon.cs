/*
 * Level-select icon: SetLevel shows a level's number, stars and pan sprite by type, or a locked
 * look that also turns off clicking.
 */
using UnityEngine;

public class UI_GameLevelIcon : MonoBehaviour {

	public UISprite	 iconBackground;
	public UISprite	 iconPan;
	public GameObject diamondEffect;
	public UILabel	 levelLabel;

	public UISprite[]	stars;

	public GameObject 	openObj;
	public GameObject 	closeObj;

	GameLevel thisGameLevel;

	public BoxCollider thisBoxCollider;
	public GameLevel getGameLevel
	{
		get
		{
			return thisGameLevel;
		}
	}
	public void SetLevel( GameLevel setLevel)
	{
		thisGameLevel = setLevel;
		// levelID counts from zero, so level 0 is shown as "1".
		levelLabel.text = (setLevel.levelID+1).ToString();

		// Loads the level's saved data before isPass and starCount are read below.
		setLevel.LoadData();

		if(setLevel.isPass)
		{
			openObj.SetActive ( true );
			closeObj.SetActive ( false );

			if(setLevel.starCount > 0)
			{
				openObj.SetActive ( true );

				for(int i=0;i<stars.Length;i++)
				{
					// For example, starCount 2 with three star sprites lights stars 0 and 1 and
					// leaves star 2 unlit.
					if(i < setLevel.starCount)
					{
						stars[i].spriteName = "btn_level_star";
					}else{
						stars[i].spriteName = "btn_level_star_bg";
					}
				}

			}else{
				openObj.SetActive ( false );
			}


			switch (setLevel.levelType) {
			case GameLevelType.Deful:
				iconPan.spriteName = "LevelIcon_Pan";
				diamondEffect.SetActive( false );
				break;
			case GameLevelType.Diamond:
				iconPan.spriteName = "LevelIcon_DiaPan";
				diamondEffect.SetActive( true );
				break;
			case GameLevelType.Crow:
				iconPan.spriteName = "LevelIcon_Pan";
				diamondEffect.SetActive( false );
				break;
			}
		}else{
			// Turning off the collider stops locked levels from receiving clicks.
			GetComponent< BoxCollider>().enabled = false;
			openObj.SetActive ( false );
			closeObj.SetActive ( true );

			diamondEffect.SetActive( false );
			iconPan.spriteName = "LevelIcon_PanLock";
		}
	}
	// Use this for initialization
	void Start () 
	{
		// Overwrites any collider assigned in the inspector with this object's own.
		thisBoxCollider = GetComponent< BoxCollider>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
