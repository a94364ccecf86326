using UnityEngine;

/// <summary>
/// State of the running battle. An encounter's start (OnMissionStart) begins its intro; each hero
/// spawned (OnNewHero) puts it in play, until it is won or lost.
/// </summary>
public class GameState : Singleton<GameState> {
	public enum GAMESTATE { INIT, INTRO, PLAYING, PAUSED, WIN, GAMEOVER }

	public GAMESTATE _gameState = GAMESTATE.INIT;

	private GAMESTATE _stateBeforePause;
	private bool _quitting;

	public void SetOnWin() {
		_gameState = GAMESTATE.WIN;
	}

	public void SetOnLose() {
		_gameState = GAMESTATE.GAMEOVER;
	}

	public void SetPaused(bool paused) {
		if (paused && _gameState != GAMESTATE.PAUSED) {
			_stateBeforePause = _gameState;
			_gameState = GAMESTATE.PAUSED;
		} else if (!paused && _gameState == GAMESTATE.PAUSED) {
			_gameState = _stateBeforePause;
		}
	}

	public bool DidWin() {
		return _gameState == GAMESTATE.WIN;
	}

	public bool DidLose() {
		return _gameState == GAMESTATE.GAMEOVER;
	}

	public bool DidQuitApplication() {
		return _quitting;
	}

	private void OnMissionStart() {
		_gameState = GAMESTATE.INTRO;
	}

	private void OnNewHero(string heroName, int heroesLeft) {
		if (_gameState != GAMESTATE.PAUSED) {
			_gameState = GAMESTATE.PLAYING;
		} else {
			_stateBeforePause = GAMESTATE.PLAYING;
		}
	}

	private void OnApplicationQuit() {
		_quitting = true;
	}

	private void OnEnable() {
		Messenger.AddListener("OnMissionStart", OnMissionStart);
		Messenger.AddListener<string, int>("OnNewHero", OnNewHero);
	}

	private void OnDisable() {
		Messenger.RemoveListener("OnMissionStart", OnMissionStart);
		Messenger.RemoveListener<string, int>("OnNewHero", OnNewHero);
	}

	// Kept across levels, so it listens again after a level's Messenger.Cleanup.
	private void OnLevelWasLoaded(int level) {
		OnDisable();
		OnEnable();
	}
}
