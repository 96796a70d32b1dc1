/*
 * Draws the player's drag path as line sprites between consecutive lattices. Update redraws only
 * when the game's path length changes, and DrawLine reuses pooled sprites, creating new ones from
 * the atlas when the path grows, then hides sprites past the path's end. Each segment sits midway
 * between its two lattice positions and is turned to match the step between them.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_LineLatticesUI : MonoBehaviour {
	/// <summary>
	/// Length of the last drawn path; a change in count, not in content, triggers a redraw.
	/// </summary>
	private int latticeCount = 0;
	public UIAtlas uiAtlas;
	public ParticleSystem particleSystem;

	private List<UISprite> lines = new List<UISprite>();

	private List<UISprite> curShowLine = new List<UISprite>();

	// Use this for initialization
	void Start () {
	
	}

	public class LineNote{
		public UISprite noteLine;
		public GameObject lineStartEffect;
		public GameObject lineEndEffect;
	}

	// Update is called once per frame
	void Update () {
		if (latticeCount != GameManger.inter.getLineLattices.Count) {
			latticeCount = GameManger.inter.getLineLattices.Count;
			DrawLine(GameManger.inter.getLineLattices);
		}
	}


	void HideLine(int startNO){
		for (int i = startNO; i < lines.Count; i++) {
			lines[i].gameObject.SetActive(false);
		}
	}

	public void DrawLine(List<Lattice> lineLattices){
		if (lineLattices.Count > 1) {

			for(int i = 1;i < lineLattices.Count;i++){
				UISprite obj = null;
				if(i < lines.Count){
					obj = lines[i];
					obj.gameObject.SetActive(true);
				}else{
					obj = NGUITools.AddChild<UISprite>(gameObject);
					obj.atlas = uiAtlas;
					obj.spriteName = "Line_01";
					obj.depth = 0;
					lines.Add(obj);
				}
				if(obj != null){
					Lattice latticeStart = GameManger.inter.getLineLattices[i-1];
					Lattice latticeEnd = GameManger.inter.getLineLattices[i];
					// Midpoint is (start - end) * 0.5 + end; lattices at x 0 and 128 put the
					// segment at 64.
					Vector3 midPosition = (GameManger.inter.GetLatticeLocalPosition(latticeStart) - GameManger.inter.GetLatticeLocalPosition(latticeEnd)) * 0.5f + GameManger.inter.GetLatticeLocalPosition(latticeEnd);
					obj.transform.localPosition = midPosition;
					obj.width = 128;
					obj.height = 80;
					// Horizontal and vertical steps keep width 128, while diagonal steps get width
					// 200 and a 45-degree turn, positive when x and y change in the same direction
					// and negative when they change in opposite directions.
					if(latticeStart.x == latticeEnd.x - 1 && latticeStart.y == latticeEnd.y){
						obj.transform.localEulerAngles =  new Vector3(0, 0, 0);
					}
					if(latticeStart.x == latticeEnd.x - 1 && latticeStart.y == latticeEnd.y + 1){
						obj.transform.localEulerAngles =  new Vector3(0, 0, -45);
						obj.width = 200;
					}
					if(latticeStart.x == latticeEnd.x - 1 && latticeStart.y == latticeEnd.y - 1){
						obj.transform.localEulerAngles =  new Vector3(0, 0, 45);
						obj.width = 200;
					}
					if(latticeStart.x == latticeEnd.x && latticeStart.y == latticeEnd.y + 1){
						obj.transform.localEulerAngles =  new Vector3(0, 0, 90);
					}
					if(latticeStart.x == latticeEnd.x && latticeStart.y == latticeEnd.y - 1){
						obj.transform.localEulerAngles =  new Vector3(0, 0, 90);
					}
					if(latticeStart.x == latticeEnd.x + 1 && latticeStart.y == latticeEnd.y){
						obj.transform.localEulerAngles =  new Vector3(0, 0, 0);
					}
					if(latticeStart.x == latticeEnd.x + 1 && latticeStart.y == latticeEnd.y + 1){
						obj.transform.localEulerAngles =  new Vector3(0, 0, 45);
						obj.width = 200;
					}
					if(latticeStart.x == latticeEnd.x + 1 && latticeStart.y == latticeEnd.y - 1){
						obj.transform.localEulerAngles =  new Vector3(0, 0, -45);
						obj.width = 200;
					}
				}
			}
			
			// Sprites from the lattice count upward are hidden; a path of fewer than two lattices
			// hides all of them.
			if(lineLattices.Count < lines.Count){
				HideLine(lineLattices.Count);
			}
		}else{
			HideLine(0);
		}
	}
}
