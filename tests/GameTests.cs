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
}
