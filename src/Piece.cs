using UnityEngine;


/// <summary>
/// Marks a flickable piece: its owner colour and whether losing it ends the game.
/// </summary>
public class Piece : MonoBehaviour {

	public bool isWhite;
	public bool isKing;

	


	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}





}
