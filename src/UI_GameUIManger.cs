/*
 * Forwards GameManger's status changes to the matching panels and forwards score-HUD requests to
 * ScoreHUDRoot. It subscribes in Start only if GameManger.inter already exists. The rearrange
 * panel starts inactive at scale zero and pops in with its TweenScale when the status becomes
 * RearrangeItem.
 */
using UnityEngine;

public class UI_GameUIManger : MonoBehaviour {
    public GameObject RearrangeItemUI;
    // Use this for initialization
    void Start () {
        if (GameManger.inter != null)
        {
            GameManger.inter.onGameStatusChange += OnGameStatusChange;
            GameManger.inter.onShowGameScoreHUD += OnShowGameScoreHUD;
        }
        RearrangeItemUI.SetActive(false);
        RearrangeItemUI.transform.localScale = Vector3.zero;
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Statuses not listed are ignored. A loss opens the add-moves offer first, not the game-over
    /// panel directly.
    /// </summary>
    void OnGameStatusChange(GameStatus changeGameStatus)
    {
        switch (changeGameStatus)
        {
            case GameStatus.RearrangeItem:
                RearrangeItemUI.SetActive(true);

                RearrangeItemUI.GetComponent<TweenScale>().ResetToPlay();
                break;
            case GameStatus.LevelPass:
                UI_LevelPassUI.Show();
                break;
            case GameStatus.LevelCompose:
                UI_LevelCompletedTipUI.Show();
                break;
            case GameStatus.LevelLose:
                UI_GameOver_AddStepUI.Show();
                break;
        }
    }

    /// <summary>
    /// Shows the score as text at the position GameManger supplies.
    /// </summary>
    void OnShowGameScoreHUD(int score, Vector3 showPosition)
    {
        ScoreHUDRoot.inter.Show(score.ToString(), showPosition);
    }

}
