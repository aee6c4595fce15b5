/*
 * Runs a two-player, turn-based flicking game on a physics board. Awake finds the UI objects by
 * name and collects every Piece, and Start opens the board view. Each frame, Update passes the
 * Fire1 state to onPiece, which selects a piece of the side to move, charges thrust while the
 * press stays on that piece and flicks it on release. Update then ends the turn once the flicked
 * piece sleeps or falls, and deletes every piece below the board. Losing a king starts EndOfGame,
 * whose isGameOver flag makes later EndOfTurn calls only clear the selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Cameras;

public class GameManager : MonoBehaviour {


	public GameObject followCameraGameObject;
	public GameObject  topCameraGameObject;


	public Material 	selectedMaterial; 
	/// <summary>
	/// Holds the selected piece's material while it shows selectedMaterial, so the next SelectPiece
	/// call can put it back.
	/// </summary>
	private Material 	currentPieceMaterial;

	public Material 	materialPieceVisible;
	public Material 	materialPieceNotvisible;
	public Material 	materialPieceVisiblePlayer2;

	public LayerMask 	layersToExcludeForOcclusion;

	public const string PIECE_TAG = "Piece";

	public const string BUTTON_RESTART 					= "Button - Restart";
	public const string BUTTON_BOARD 					= "Button - Board";
	public const string BUTTON_RIGHT 					= "Button - Right";
	public const string BUTTON_LEFT 					= "Button - Left";
	public const string BUTTON_POWER 					= "Button - Power";

	public const string TEXT_INFORMATION_BOARD 			= "Text - Information Board";
	public const string TEXT_INFORMATION_PIECE 			= "Text - Information Piece";
	public const string TEXT_POWER						= "Text - Power";
	public const string TEXT_PLAYER						= "Text - Player";


	public const string TEXT_TURN_WHITE		= "Player 1";
	public const string TEXT_TURN_BLACK		= "Player 2";
	public const string TEXT_END 			= " wins!";
	public const string TEXT_TAP_TO_SELECT 	= "Tap a piece to play";

	public const string TEXT_AIM_WITH_THE_ARROWS 	= "Use arrows to aim";
	public const string TEXT_POWER_TO_SHOOT 		= "Tap & Hold over piece to flick!";


	public const string LAYER_DEFAULT 			= "Default";
	public const string LAYER_IGNORE_RAYCAST 	= "Ignore Raycast";
	public const string LAYER_PIECE	 			= "Piece";

	public const string PIECE_SELECTOR = "Piece Selector";

	/// <summary>
	/// Thrust grows by powerStep each frame the press is held and is capped at relativePower, so 88
	/// frames reach the cap (700 / 8 = 87.5). The force applied is thrust times powerMultiplier, at
	/// most 1050.
	/// </summary>
	private const float powerStep = 8f;
	private const int relativePower = 700;
	private const float powerMultiplier = 1.5f;




	/// <summary>
	/// Compared with Piece.isWhite to decide who may select. When a king is lost, DeletePiece sets
	/// it to the winner.
	/// </summary>
	private bool isWhiteTurn = true;


	private FreeLookCam 	followCameraScript;
	private Camera 			followCamera;
	private Camera 			topviewCamera;


	/// <summary>
	/// Set by flick and cleared by SelectPiece. Update checks for the end of a turn only while it
	/// is true.
	/// </summary>
	private bool shooted;
	private bool isGameOver;

	private Piece selectedPiece;
	/// <summary>
	/// Filled once in Awake. Destroyed pieces stay in the array and compare equal to null under
	/// Unity's == operator, so every loop checks for null.
	/// </summary>
	private Piece[] allPieces;

	private GameObject pieceSelector;

	private GameObject buttonRestart;
	private GameObject buttonBoard;
	private GameObject buttonRight;
	private GameObject buttonLeft;
	private GameObject buttonPower;

	private GameObject textInformationBoard;
	private GameObject textInformationPiece;
	private GameObject textPlayer;
	private GameObject textPower;
	private Text 	textPowerText;
	private Text 	textPlayerText;


	// Power Gauge
	private float flick_thrust = 0f;
	private bool  flick_charge = false;
	private bool  fire_up = false;
	/// <summary>
	/// True while the press charges the selected piece. The first frame without Fire1 after that
	/// fires the flick.
	/// </summary>
	private bool  fire_down = false;



	private Vector3[] rayVectors;

	/// <summary>
	/// A piece whose y position is below -2 counts as off the board.
	/// </summary>
	private float boardOffsetYTolerance 	= -2f;
	/// <summary>
	/// A piece nearer the camera than 0.83 of the selected piece's distance is drawn see-through.
	/// For example, with the target 10 away, a piece 8 away (8 &lt; 8.3) is hidden.
	/// </summary>
	private float alphaTolerance 			= 0.83f;
	public float angleOfExclusion = 10;
	public int extraPairsOfRays = 2;

	private GameObject ad1;
	private GameObject ad2;
	private GameObject ad3;
	private GameObject ad4;


	List<GameObject> occludingObjects = new List<GameObject>();

	private bool showTutorialAim 	= true;
	private bool showTutorialShoot 	= true;




	private void Awake()  {
		
		// GameObject.Find returns only active objects, so each named UI object must be active at
		// load. Some are hidden right after being found.
		pieceSelector 				= GameObject.Find(PIECE_SELECTOR);
		Debug.Log("piece selector =" + pieceSelector);

		buttonRestart 				= GameObject.Find(BUTTON_RESTART);
		buttonRestart.SetActive(false);

		buttonBoard 				= GameObject.Find(BUTTON_BOARD);
		buttonRight 				= GameObject.Find(BUTTON_RIGHT);
		buttonLeft 					= GameObject.Find(BUTTON_LEFT);
		buttonPower 				= GameObject.Find(BUTTON_POWER);

		textPlayer = GameObject.Find(TEXT_PLAYER);
		textInformationBoard 		= GameObject.Find(TEXT_INFORMATION_BOARD);
		textInformationPiece 		= GameObject.Find(TEXT_INFORMATION_PIECE);
		textPower 					= GameObject.Find(TEXT_POWER);
		textPowerText 				= textPower.GetComponent<Text>();
		textPower.SetActive(false);
		

		followCameraScript 		= followCameraGameObject.GetComponent<FreeLookCam>();
		followCamera 			= followCameraGameObject.GetComponentInChildren<Camera>();

		topviewCamera 			= topCameraGameObject.GetComponent<Camera>();

		allPieces 				= FindObjectsOfType(typeof(Piece)) as Piece[];

		Debug.Log("pieces count = " + allPieces.Length);
	
	}



	void Start () {

		BoardButtonPressed();

	}
	


	void Update () {

		bool fire = Input.GetButton("Fire1");

		onPiece(fire);


		// A flicked piece that falls off is deleted and ends the turn at once. Otherwise the turn
		// waits until its Rigidbody goes to sleep.
		if(shooted && selectedPiece != null) {
			if(selectedPiece.gameObject.transform.position.y < boardOffsetYTolerance) {
			
				DeletePiece(selectedPiece);
				EndOfTurn();


			} else {
				Rigidbody body = selectedPiece.gameObject.GetComponent<Rigidbody>();
				if(body != null && body.IsSleeping()) {
					EndOfTurn();
				}
			}
		}
	
		// Also removes pieces knocked off by the shot. Deleting a king here starts the end of the
		// game.
		foreach(Piece piece in allPieces) {
			if(piece != null) {
				if(piece.gameObject.transform.position.y < boardOffsetYTolerance) {
					
					DeletePiece(piece);
					
				}
			}

		}

		HidePiecesThatBother();

	}






	/// <summary>
	/// Does nothing in the board view, where no piece is selected.
	/// </summary>
	private void HidePiecesThatBother() {
	
		if(selectedPiece == null) {
			return;
		}


		
		float distanceToTarget = Vector3.Distance(Camera.main.transform.position, selectedPiece.gameObject.transform.position);


		foreach(Piece piece in allPieces) {
			if(piece != null && piece != selectedPiece) {
				float distancePieceToCamera = Vector3.Distance(Camera.main.transform.position, piece.gameObject.transform.position);

				bool allow = distancePieceToCamera > distanceToTarget * alphaTolerance;
				

				SeeThroughGameObject(piece, !allow);

			}
		}
		
	}


	private void ResetAllPiecesVisibility() {
		foreach(Piece piece in allPieces) {
			SeeThroughGameObject(piece, false);
		}
	}



	private bool CanSelectPiece(Piece piece) {
		
		return piece != null && piece.isWhite == isWhiteTurn;
	}


	/// <summary>
	/// A press on one of your own pieces selects it. Later frames of the same press hit the same
	/// piece, because the other pieces are on Ignore Raycast, and charge thrust. A press on a
	/// different piece of your own while one is selected does not switch the selection.
	/// </summary>
	private void onPiece(bool fire) {
		if (fire) {

			bool showTutorialAimTemp = false;
	  		RaycastHit hit;
		   	bool hitSomething = Physics.Raycast (Camera.main.ScreenPointToRay (Input.mousePosition), out hit);
		   	if (hitSomething) {
				GameObject target = hit.transform.gameObject;

				Piece piece = target.GetComponent<Piece>();

				if (CanSelectPiece(piece)) {
					EnableFollowCamera();


					if(piece != selectedPiece) { // select a piece

						if(selectedPiece == null) { // no selected piece yet
							SelectPiece(piece); // so we select one
						} else {
							showTutorialAimTemp = true;
						}


					} else { 				    // selected some more

						fire_down = true;
						flick_thrust += powerStep;
						print ("Count = " + flick_thrust);

						textPower.SetActive(true);
					    flick_thrust = Mathf.Clamp(flick_thrust, 0, relativePower);
						// Shows the thrust as a percentage, truncated. For example, 352 / 700 *
						// 100 = 50.28 is shown as 50.
						textPowerText.text = "" +  (int)(flick_thrust/relativePower * 100);

					

						textInformationPiece.SetActive(false);						
						pieceSelector.SetActive(false);

					}
				} else {
					showTutorialAimTemp = true;
				}
		   	} else {
				showTutorialAimTemp = true;
			}


			// The hint appears at most once per turn. EndOfTurn re-arms showTutorialAim.
			if(showTutorialAimTemp && showTutorialAim) {
				showTutorialAim = false;
				SetTextInformationPiece(TEXT_POWER_TO_SHOOT);
			}

		} else if(fire_down) {
			// Reached only after a charge, so selectedPiece is set.
			flick(selectedPiece);
			fire_down = false;
			flick_thrust = 0f;
			buttonPower.SetActive(false);

		}
	}
		







	private void SeeThroughGameObject(Piece target, bool seeThrough) {
		if(target != null) {
			Renderer rend = target.gameObject.GetComponent<Renderer>();

			// A piece that is not see-through gets back its player's visible material, not the
			// material it had before.
			rend.material = seeThrough ? materialPieceNotvisible : target.isWhite ? materialPieceVisible : materialPieceVisiblePlayer2;
		}
	}



	/// <summary>
	/// Sets isWhiteTurn to the side that did not own the king, so the end text in EndOfGame names
	/// the winner. EndOfGame is started by its method name.
	/// </summary>
	private void DeletePiece(Piece piece) {
		if(piece != null && piece.isKing) {
			isWhiteTurn = ! piece.isWhite;
			StartCoroutine("EndOfGame");
		}
		Destroy(piece.gameObject);
	}




	/// <summary>
	/// Passing null only restores the previous piece's material and clears the selection.
	/// </summary>
	private void SelectPiece(Piece piece) {

		shooted = false;

		// revert material of previous selected piece

		if(selectedPiece != null) {
			Renderer rend = selectedPiece.gameObject.GetComponent<MeshRenderer>();
			rend.material = currentPieceMaterial;
		}


		selectedPiece = piece;


		// change material to selected material
		if(selectedPiece != null) {

			Renderer rend = selectedPiece.gameObject.GetComponent<MeshRenderer>();

			currentPieceMaterial = rend.material;

			rend.material = selectedMaterial;

			Vector3 pos = selectedPiece.gameObject.transform.position;

			pieceSelector.SetActive(true);

			// Puts the rotating selector on top of the piece's render bounds.
			float maxY = rend.bounds.max.y;

			pieceSelector.transform.position = new Vector3(pos.x, maxY, pos.z);

		}
		

				

		if(selectedPiece != null) {

			followCameraScript.SetTarget(piece.gameObject.transform);

			// Moves every other piece to Ignore Raycast, so taps land on the selected piece.
			SetPiecesLayer(LayerMask.NameToLayer(LAYER_IGNORE_RAYCAST), selectedPiece);

		}
	}







	private void flick(Piece piece) {
		Rigidbody body = piece.gameObject.GetComponent<Rigidbody>();

		if(body != null) {

			// Keeps the x and z of the camera-to-piece vector and uses the piece's own height as
			// y, then normalises the result.
			Vector3 direction = selectedPiece.transform.position - Camera.main.transform.position;
			Vector3 flickDirection = new Vector3(direction.x, selectedPiece.transform.position.y, direction.z);
			flickDirection.Normalize();

			// Uses the default force mode. For example, a thrust of 352 gives a force of 528 along
			// flickDirection.
			body.AddForce(flickDirection * flick_thrust * powerMultiplier);
		}

		shooted = true;
	}






	/// <summary>
	/// A null excludePiece moves every remaining piece to the layer.
	/// </summary>
	private void SetPiecesLayer(int layer, Piece excludePiece) {
		if(allPieces != null) {
			foreach(Piece p in allPieces) {
				if(p != null && p != excludePiece) {
					p.gameObject.layer = layer;
				}
			}
		}
	}

	private void ResetPiecesLayer() {
		SetPiecesLayer(LayerMask.NameToLayer(LAYER_DEFAULT), null);
	}


	/// <summary>
	/// Turns the follow rig 180 degrees for Player 2. The top camera turns 180 degrees on every
	/// call, so the board view flips each turn.
	/// </summary>
	private void ResetTopViewCamera() {

		followCameraGameObject.transform.position 	= new Vector3(0,0,-10);
		followCameraGameObject.transform.rotation 	= Quaternion.identity;

		if(! isWhiteTurn) {
			followCameraGameObject.transform.Rotate(Vector3.up, 180);
		}

		topCameraGameObject.transform.Rotate(Vector3.forward, 180);
	}


	/// <summary>
	/// Hides the aiming controls and shows the board prompt. The follow camera's rig is switched
	/// off.
	/// </summary>
	private void EnableTopViewCamera() {

		followCameraGameObject.SetActive(false);
		topCameraGameObject.SetActive(true);

		buttonBoard.SetActive(false);
		buttonRight.SetActive(false);
		buttonLeft.SetActive(false);
		buttonPower.SetActive(false);

		textInformationBoard.SetActive(true);


	
	}


	/// <summary>
	/// Called on every frame of a press on your own piece. It resets the piece prompt to the aiming
	/// hint each time.
	/// </summary>
	private void EnableFollowCamera() {

		textInformationPiece.SetActive(true);
		SetTextInformationPiece(TEXT_AIM_WITH_THE_ARROWS);


		topCameraGameObject.SetActive(false);
		followCameraGameObject.SetActive(true);

		buttonBoard.SetActive(true);
		buttonRight.SetActive(true);
		buttonLeft.SetActive(true);

		buttonPower.SetActive(true);

		textInformationBoard.SetActive(false);

	}




	/// <summary>
	/// A null text leaves the board text unchanged.
	/// </summary>
	private void SetTextInformation() {
		SetTextInformation(null);
	}






	private void SetPlayerInformation() {
	
		Text text = textPlayer.GetComponent<Text>();
		if(text != null) {
			text.text = isWhiteTurn ? TEXT_TURN_WHITE : TEXT_TURN_BLACK;
		}

	}

	
	private void SetTextInformation(string info) {
		Text text = textInformationBoard.GetComponent<Text>();
		if(text != null && info != null) {
			text.text = info;
		}
		
	}
	
	

	private void SetTextInformationPiece(string info) {
		Text text = textInformationPiece.GetComponent<Text>();
		if(text != null && info != null) {
			text.text = info;
		}
		
	}



	/// <summary>
	/// Runs the turn switch: flips the side to move, resets the cameras and returns to the board
	/// view with no selection.
	/// </summary>
	private void EndOfTurn() {
		textPower.SetActive(false);

		// A lost king ends the game; a later turn end only clears the shot's selection.
		if(isGameOver) {
			SelectPiece(null);
			return;
		}

		showTutorialAim = true;

		isWhiteTurn = ! isWhiteTurn;
		ResetTopViewCamera();
		BoardButtonPressed();
	}


	/// <summary>
	/// Runs as a coroutine, but all of its work happens before the wait, so the wait delays
	/// nothing.
	/// </summary>
	private IEnumerator EndOfGame() {
	
		isGameOver = true;

		// Puts every piece on Ignore Raycast, so no further taps can select a piece.
		SetPiecesLayer(LayerMask.NameToLayer(LAYER_IGNORE_RAYCAST), null);

		textPlayer.SetActive(false);
		pieceSelector.SetActive(false);

		SetTextInformation((isWhiteTurn ? TEXT_TURN_WHITE : TEXT_TURN_BLACK) + TEXT_END);
		buttonRestart.SetActive(true);
		EnableTopViewCamera();

		yield return new WaitForSeconds(3);
	
	}




	/// <summary>
	/// Public, and also called by Start and EndOfTurn. It restores piece materials and layers,
	/// clears the selection and shows the board view.
	/// </summary>
	public void BoardButtonPressed() {

		pieceSelector.SetActive(false);

		ResetAllPiecesVisibility();


		ResetPiecesLayer();

		textInformationPiece.SetActive(false);
		SetPlayerInformation();
		SetTextInformation(TEXT_TAP_TO_SELECT);

		SelectPiece(null);

		EnableTopViewCamera();
	}



	public void RestartGame() {
		// Reloads the scene that is currently loaded, which rebuilds all of this state.
		Application.LoadLevel(Application.loadedLevel);
	}





}
