// The engine's part of the host: builds level 0 in code, drives frames from typed commands and prints
// what the screen shows. The game itself is in src/; the engine it runs on is the stand-in in stubs/.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Cameras;

/// <summary>
/// Runs the game as a text program: BuildLevel fills the scene with a board, six pieces, two
/// cameras, the selector, buttons and texts. Start loads that level and runs one frame. Run turns
/// each typed line into held input over a number of frames. Input reaches the game only through the
/// static Input state, which Run sets before its frames and clears after them. Every call returns
/// Screen, a listing of the main camera, live texts and buttons, the selector's place and heading,
/// and each piece's place and material.
/// </summary>
public static class Host {

	public const string USAGE = "usage: press X Z N | left N | right N | wait N | board | restart";

	public static void Main() {
		Console.Write(Start());
		string line;
		while ((line = Console.ReadLine()) != null) {
			Console.Write(Run(line));
		}
	}

	/// <summary>Loads level 0 and runs one frame, as the engine does at launch.</summary>
	public static string Start() {
		// LoadLevel calls levelBuilder, so it must be set first; BuildLevel ignores the level
		// number it is passed.
		Application.levelBuilder = BuildLevel;
		Application.LoadLevel(0);
		// This frame runs Start and Update of each behaviour, so the first screen already shows
		// what they set up.
		Engine.Frame();
		return Screen();
	}

	static readonly Dictionary<string, string> Buttons = new Dictionary<string, string> {
		["left"] = GameManager.BUTTON_LEFT, ["right"] = GameManager.BUTTON_RIGHT,
		["board"] = GameManager.BUTTON_BOARD, ["restart"] = GameManager.BUTTON_RESTART,
	};

	public static string Run(string line) {
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		string command = words.Length > 0 ? words[0] : "";
		int n = 0;
		// The count must be the last word: "wait 5" gives n = 5, while "wait -1" or "wait x" leave
		// counted false and fall through to the usage text.
		bool counted = words.Length > 1 && int.TryParse(words[^1], out n) && n >= 0;
		// An arrow, Board or Restart command is refused while no live object has its button name;
		// press and wait are never refused here.
		if (Buttons.TryGetValue(command, out string button) && !Engine.Live().Any(go => go.name == button)) {
			return button + " is hidden\n" + Screen();
		}
		if (words.Length == 4 && command == "press" && counted && Number(words[1], out float x) && Number(words[2], out float z)) {
			// The camera maps the point's y to world z, so "press 0 -3 41" aims at world (0, -3)
			// and holds Fire1 for 41 frames.
			Input.mousePosition = new Vector3(x, z, 0);
			Input.buttons.Add("Fire1");
			Frames(n);
			Input.buttons.Remove("Fire1");
			// One more frame with Fire1 up, so the game sees the release before the screen is
			// printed.
			Frames(1);
		} else if (words.Length == 2 && counted && (command == "wait" || command == "left" || command == "right")) {
			Input.axes["Mouse X"] = command == "left" ? -1 : command == "right" ? 1 : 0;
			Frames(n);
			// Reset so frames of later commands do not keep turning the follow camera.
			Input.axes["Mouse X"] = 0;
		} else if (words.Length == 1 && (command == "board" || command == "restart")) {
			// Searches the whole scene, inactive objects included; First throws if no GameManager
			// exists.
			GameManager game = Engine.scene.Select(go => go.GetComponent<GameManager>()).First(g => g != null);
			if (command == "board") game.BoardButtonPressed(); else game.RestartGame();
			Frames(1);
		} else {
			return USAGE + "\n";
		}
		return Screen();
	}

	/// <summary>
	/// Invariant culture, so "0.5" parses the same whatever the machine's locale.
	/// </summary>
	static bool Number(string word, out float value) => float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out value);

	static void Frames(int n) {
		for (int i = 0; i < n; i++) Engine.Frame();
	}

	static string F(float v) => v.ToString("0.0", CultureInfo.InvariantCulture);

	public static string Screen() {
		StringBuilder s = new StringBuilder();
		// Camera.main is the first live object with a camera; with none, the line ends after the
		// colon.
		s.AppendLine("camera: " + Camera.main?.name);
		// Texts on inactive objects are skipped, so hidden texts are not listed.
		foreach (Text text in Engine.Live().Select(go => go.GetComponent<Text>()).Where(t => t != null)) {
			s.AppendLine(text.name + ": " + text.text);
		}
		foreach (GameObject button in Engine.Live().Where(go => go.name.StartsWith("Button - "))) {
			s.AppendLine("button: " + button.name);
		}
		foreach (Selector selector in UnityEngine.Object.FindObjectsOfType(typeof(Selector))) {
			Vector3 p = selector.transform.position, f = selector.transform.rotation * Vector3.forward;
			// Heading in degrees from +z toward +x: a forward of (1, 0, 0) gives 90, and (-1, 0,
			// 0) gives -90, which the +360 and % 360 turn into 270.
			double turned = (Math.Atan2(f.x, f.z) * 180 / Math.PI + 360) % 360;
			s.AppendLine("selector: (" + F(p.x) + ", " + F(p.y) + ", " + F(p.z) + ") turned " + F((float)turned));
		}
		foreach (Piece piece in UnityEngine.Object.FindObjectsOfType(typeof(Piece))) {
			Vector3 p = piece.transform.position;
			// The height is left out; the material name shows whether a piece is selected,
			// see-through or in its player's colour.
			s.AppendLine(piece.name + " (" + F(p.x) + ", " + F(p.z) + ") " + piece.GetComponent<Renderer>().material.name);
		}
		return s.AppendLine().ToString();
	}

	static void BuildLevel(int level) {
		GameManager game = new GameObject("Game Manager").AddComponent<GameManager>();
		GameObject board = new GameObject("Board");
		board.AddComponent<MeshRenderer>();
		// The board's top is at y = 0 and spans -4 to 4 in x and z; having a renderer but no
		// Rigidbody makes it ground for the physics step.
		board.transform.position = new Vector3(0, -0.5f, 0);
		board.transform.localScale = new Vector3(8, 1, 8);

		game.selectedMaterial = new Material("Selected");
		game.materialPieceVisible = new Material("Visible");
		game.materialPieceNotvisible = new Material("See-through");
		game.materialPieceVisiblePlayer2 = new Material("Player 2 Visible");
		foreach (bool white in new[] { true, false }) {
			for (int x = -1; x <= 1; x++) {
				GameObject go = new GameObject((white ? "White " : "Black ") + (x == 0 ? "King" : "Piece " + x));
				Piece piece = go.AddComponent<Piece>();
				piece.isWhite = white;
				piece.isKing = x == 0;
				go.AddComponent<MeshRenderer>().material = white ? game.materialPieceVisible : game.materialPieceVisiblePlayer2;
				go.AddComponent<Rigidbody>();
				// Height 1 at y = 0.5 rests each piece on the board top; the king sits at x = 0,
				// whites at z = -3, blacks at z = 3.
				go.transform.position = new Vector3(x, 0.5f, white ? -3 : 3);
				go.transform.localScale = new Vector3(0.8f, 1, 0.8f);
			}
		}

		// Top Camera is added before Follow Camera, so while both are active Camera.main picks it.
		game.topCameraGameObject = new GameObject("Top Camera");
		game.topCameraGameObject.AddComponent<Camera>();
		game.followCameraGameObject = new GameObject("Follow Camera");
		game.followCameraGameObject.AddComponent<Camera>();
		game.followCameraGameObject.AddComponent<FreeLookCam>();
		new GameObject(GameManager.PIECE_SELECTOR).AddComponent<Selector>();

		foreach (string button in new[] { GameManager.BUTTON_RESTART, GameManager.BUTTON_BOARD, GameManager.BUTTON_LEFT,
				GameManager.BUTTON_RIGHT, GameManager.BUTTON_POWER }) {
			// These buttons need no components: Run and Screen find them by name among live
			// objects.
			new GameObject(button);
		}
		foreach (string text in new[] { GameManager.TEXT_PLAYER, GameManager.TEXT_INFORMATION_BOARD,
				GameManager.TEXT_INFORMATION_PIECE, GameManager.TEXT_POWER }) {
			new GameObject(text).AddComponent<Text>();
		}
	}
}
