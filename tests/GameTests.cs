using System;
using UnityEngine;
using Xunit;

// The stand-in engine keeps its scene in static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays the game as the example does: level 0 and its typed commands, checking the screen.</summary>
public class GameTests {

	const string StartScreen = "camera: Top Camera\nText - Player: Player 1\nText - Information Board: Tap a piece to play\n"
		+ "White Piece -1 (-1.0, -3.0) Visible\nWhite King (0.0, -3.0) Visible\nWhite Piece 1 (1.0, -3.0) Visible\n"
		+ "Black Piece -1 (-1.0, 3.0) Player 2 Visible\nBlack King (0.0, 3.0) Player 2 Visible\nBlack Piece 1 (1.0, 3.0) Player 2 Visible\n\n";

	static string Play(params string[] commands) {
		string screen = Host.Start();
		foreach (string command in commands) screen = Host.Run(command);
		return screen;
	}

	[Fact]
	public void StartShowsTheOverviewToPlayer1() {
		Assert.Equal(StartScreen, Play());
	}

	// A tap on an own piece selects it.
	[Fact]
	public void TapSelectsAnOwnPiece() {
		string screen = Play("press 0 -3 1");
		Assert.Contains("camera: Follow Camera\nText - Player: Player 1\nText - Information Piece: Use arrows to aim\n"
			+ "button: Button - Board\nbutton: Button - Left\nbutton: Button - Right\nbutton: Button - Power\n"
			+ "selector: (0.0, 1.0, -3.0)", screen);
		Assert.Contains("White King (0.0, -3.0) Selected", screen);
	}

	[Theory]
	[InlineData("press 0 3 1")] // the other side's piece
	[InlineData("press 2 0 1")] // the bare board
	[InlineData("press 6 0 1")] // beside the board
	public void TapElsewhereSelectsNothing(string tap) {
		Assert.Equal(StartScreen, Play(tap));
	}

	// The flick goes the way the turned camera looks.
	[Fact]
	public void RightArrowTurnsTheFlick() {
		Play("press 0 -3 1", "right 20", "press 0 -3 41", "wait 150");
		Vector3 king = GameObject.Find("White King").transform.position;
		Assert.Equal(36, Math.Atan2(king.x, king.z + 3) * 180 / Math.PI, 0);
	}

	// Holding over the selected piece charges it.
	[Fact]
	public void HoldingChargesThePower() {
		string screen = Play("press 0 -3 1", "press 0 -3 41");
		Assert.Contains("Text - Power: 46", screen);
		Assert.DoesNotContain("selector", screen);
		Assert.DoesNotContain("Text - Information Piece", screen);
	}

	[Fact]
	public void PowerIsHeldAt100() {
		Assert.Contains("Text - Power: 100\n", Play("press 0 -3 1", "press 0 -3 100"));
	}

	[Fact]
	public void TapBesideTheSelectedPieceShowsTheFlickHint() {
		Assert.Contains("Text - Information Piece: Tap & Hold over piece to flick!", Play("press 0 -3 1", "press 2 0 1"));
	}

	// The flicked piece comes to rest and the turn passes.
	[Fact]
	public void FlickPassesTheTurnOnceThePieceRests() {
		string screen = Play("press 0 -3 1", "press 0 -3 41", "wait 150");
		Assert.Contains("camera: Top Camera\nText - Player: Player 2\n", screen);
		Assert.Contains("White King (0.0, 1.7) Visible", screen);
		Assert.Equal(-1, (GameObject.Find("Top Camera").transform.rotation * Vector3.up).y, 3);
	}

	[Fact]
	public void Player2FlicksTowardPlayer1() {
		string screen = Play("press 0 -3 1", "press 0 -3 41", "wait 150", "press -1 3 1", "press -1 3 31", "wait 150");
		Assert.Contains("Text - Player: Player 1\n", screen);
		Assert.Contains("Black Piece -1 (-1.0, 0.3)", screen);
	}

	// A piece below the board is removed.
	[Fact]
	public void KnockedOffPieceIsRemovedWithoutPassingTheTurnAgain() {
		string screen = Play("press 1 -3 1", "press 1 -3 70", "wait 150");
		Assert.DoesNotContain("Black Piece 1", screen);
		Assert.Contains("Text - Player: Player 2\n", screen);
	}

	[Fact]
	public void FlickedPieceFallingOffPassesTheTurn() {
		string screen = Play("press 1 -3 1", "right 50", "press 1 -3 60", "wait 60");
		Assert.DoesNotContain("White Piece 1", screen);
		Assert.Contains("Text - Player: Player 2\n", screen);
	}

	// A lost king gives the other side the game.
	static readonly string[] Win = { "press 0 -3 1", "press 0 -3 100", "wait 150" };

	[Fact]
	public void KnockingTheKingOffWinsAndEndsSelection() {
		string screen = Play(Win);
		Assert.Contains("camera: Top Camera\nText - Information Board: Player 1 wins!\nbutton: Button - Restart\n", screen);
		Assert.DoesNotContain("Black King", screen);
		Assert.DoesNotContain("Selected", Host.Run("press -1 -3 1"));
	}

	[Fact]
	public void FlickingTheOwnKingOffLosesForGood() {
		string screen = Play("press 0 -3 1", "right 100", "press 0 -3 100", "wait 100");
		Assert.Contains("camera: Top Camera\nText - Information Board: Player 2 wins!\nbutton: Button - Restart\n", screen);
		Assert.DoesNotContain("Selected", Host.Run("press 1 -3 1"));
	}

	// The Board button goes back to the overview and clears the selection.
	[Fact]
	public void BoardButtonClearsTheSelection() {
		Assert.Equal(StartScreen, Play("press 0 -3 1", "board"));
		Assert.Contains("White Piece -1 (-1.0, -3.0) Selected", Host.Run("press -1 -3 1"));
	}

	// The Restart button starts a fresh match.
	[Fact]
	public void RestartButtonStartsAFreshMatch() {
		Play(Win);
		Assert.Equal(StartScreen, Host.Run("restart"));
	}

	// Pieces between the follow camera and the selected piece are see-through.
	[Fact]
	public void PiecesNearTheCameraAreSeeThroughUntilTheOverview() {
		string screen = Play("press 0 -3 1", "press 0 -3 41", "wait 20");
		Assert.Contains("White Piece -1 (-1.0, -3.0) See-through", screen);
		Assert.Contains("Black Piece -1 (-1.0, 3.0) Player 2 Visible", screen);
		Assert.Contains("White Piece -1 (-1.0, -3.0) Visible", Host.Run("wait 100"));
	}

	// The selector spins 100 degrees a second.
	[Fact]
	public void SelectorSpins() {
		Assert.Contains("turned 4.0", Play("press 0 -3 1"));
		Assert.Contains("turned 14.0", Host.Run("wait 5"));
	}
}
