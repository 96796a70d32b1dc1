/*
 * Keeps an editor-edited list of POPCompose entries, each pairing a compose type, score and Item
 * with its own LatticeMatrix pattern. The outer component only adds, looks up and removes entries,
 * while each POPCompose passes size, resize and lookup calls straight to its matrix, including
 * lookups relative to a position or lattice in a LatticeMatrixDirection.
 */
using UnityEngine ;
using System.Collections.Generic ;

public class POPComposeSetting : MonoBehaviour {

	 

 
	[SerializeField]
	List<POPCompose> popComposes = new List<POPCompose>();
	
	
	
	public int POPComposeCount{
		get{return popComposes.Count;}
	}
	
	public void AddPOPCompose(){
		popComposes.Add( new POPCompose() );
	}
	
	/// <summary>
	/// An index at or past the count returns null.
	/// </summary>
	public POPCompose GetPopCompose(int index){
		if (index < popComposes.Count){
			return popComposes[index];
		}
		return null;
	}
	
	/// <summary>
	/// Removes by reference; an entry not in the list is ignored.
	/// </summary>
	public void RemovePOPCompose( POPCompose removeCompose){
		if (popComposes.Contains( removeCompose)){
			popComposes.Remove(removeCompose);
		}
	}
	
	public enum POPComposeType{
		DefulPop,
		Composite,
		Spawn
	}
	
	
	[System.Serializable]
	public class POPCompose{
		public POPComposeType composeType;
		public int score;
		
		public Item composeItem;
		
		[SerializeField]
		LatticeMatrix latticeMatrix = new LatticeMatrix();
		
		
		public int xCount{
			get{return latticeMatrix.xCount;}
		}
		public int yCount{
			get{return latticeMatrix.yCount;}
		}
		
		public int latticeCount{
			get{return latticeMatrix.latticeCount;}
		}
		
		//添加X轴数量方格
		public void AddXLattices(){
			latticeMatrix.AddXLattices();
		}

		//添加Y轴数量方格
		public void AddYLattices(){
			latticeMatrix.AddYLattices();
		}

		//移除X轴数量方格
		public void RemoveXLattices(){
			latticeMatrix.RemoveXLattices();
		}

		//移除Y轴数量方格
		public void RemoveYLattices(){
			latticeMatrix.RemoveYLattices();
		}
		
		//返回指定位置的方格
		public Lattice GetLattice( int xPos, int yPos ){
		
			return latticeMatrix.GetLattice(xPos, yPos);
		}
		
		public Lattice GetLattice( int x, int y, LatticeMatrixDirection dir){
			return latticeMatrix.GetLattice(x, y, dir);
		}
		
		public Lattice GetLattice(Lattice getLattice, LatticeMatrixDirection dir){
			return latticeMatrix.GetLattice(getLattice, dir);
		}
	}
}
