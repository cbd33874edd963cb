/*
 * Connects the game to Google Play Games for sign-in, sign-out, achievements and leaderboards
 * through Unity's Social API. Start authenticates only when the saved AskToLogin setting allows
 * it. Each authentication result is written back with SetLoginSetting, so a failed sign-in stops
 * automatic attempts on later starts. Update keeps the sign-in and sign-out buttons matched to the
 * current authentication state. The achievement and leaderboard views authenticate first and open
 * their UI only in the success callback.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class PlayGamesSignin : MonoBehaviour
{
	public GameObject SignInButton;
	public GameObject SignOutButton;

	void Start()
	{
		if (GameSaveState.SingleGameState.AskToLogin) {
			PlayGamesPlatform.Activate ();
			Authenticate ();
		}
	}

	static void Authenticate() {
		// The result arrives in a callback, so the setting is saved whenever authentication
		// completes, not when this method returns.
		Social.localUser.Authenticate(success => {
			if (success)
			{
				GameSaveState.SingleGameState.SetLoginSetting(true);
			}
			else
			{
				Debug.LogWarning("signing failed, not going to login next time");
				GameSaveState.SingleGameState.SetLoginSetting(false);
			}
		});
	}

	public void SignOut() {
		PlayGamesPlatform.Instance.SignOut ();
	}

	public void SignIn() {
		PlayGamesPlatform.Activate ();
		Authenticate ();
	}

	void Update() {
		// This is polled every frame, so the buttons follow sign-in changes made by any method
		// here.
		if (Social.localUser.authenticated) {
			SignOutButton.active = true;
			SignInButton.active = false;
		} else {
			SignOutButton.active = false;
			SignInButton.active = true;
		}
	}

	public void ShowAchievements() {
		// On failure, LoginFailure runs, which has an empty body, and the saved setting turns off
		// automatic login.
		Social.localUser.Authenticate(success => {
			if (success)
			{
				GameSaveState.SingleGameState.SetLoginSetting(true);
				Social.ShowAchievementsUI();
			}
			else
			{
				Debug.LogWarning("signing failed, not going to login next time");
				LoginFailure();
				GameSaveState.SingleGameState.SetLoginSetting(false);
			}
		});

		
	}

	public static void UnlockAchivement(string achivementID) {
		// Without a signed-in user the unlock is silently dropped; reporting progress of 100
		// completes the achievement.
		if (!Social.localUser.authenticated) {
			return;
		}
		Social.ReportProgress(achivementID, 100.0f, success => {
			if (success) {
				Debug.LogWarningFormat("unlocked achivement {0}", achivementID);
			} else {
				Debug.LogWarningFormat("failed to unlocked achivement {0}", achivementID);
			}
		});
	}

	public static void EmptyCallback() {

	}

	public static void LoginFailure() {
	}

	public static void ShowLeaderboards(String level) {
		// Activated here too, as the saved setting may have skipped it at start.
		PlayGamesPlatform.Activate ();
		try {
			Social.localUser.Authenticate (success => {
				// The cast to PlayGamesPlatform is needed because only that platform offers a
				// leaderboard view for one given id.
				if (success) {
					GameSaveState.SingleGameState.SetLoginSetting(true);
					((PlayGamesPlatform)Social.Active).ShowLeaderboardUI(level);
				} else {
					LoginFailure ();
					GameSaveState.SingleGameState.SetLoginSetting(false);
				}
			});
		} catch (System.InvalidCastException) {
			Debug.LogWarning ("could not show leaderboard invalid cast exception");
		}
	}

	public void ShowAllLeaderboard() {
		PlayGamesPlatform.Activate ();
		try {
			// Unlike ShowLeaderboards, this also catches any other exception and only logs it.
			Debug.LogWarning("CALLING ShowLeaderboards ALL");
			Social.localUser.Authenticate(success => {
				if (success) {
					Debug.LogWarning("SUCCESS");
					GameSaveState.SingleGameState.SetLoginSetting(true);
					((PlayGamesPlatform)Social.Active).ShowLeaderboardUI();
				} else {
					Debug.LogWarning("signing failed, not going to login next time");
					LoginFailure();
					GameSaveState.SingleGameState.SetLoginSetting(false);
				}
			});
		} catch (System.InvalidCastException) {
			Debug.LogWarning ("could not show leaderboard invalid cast exception");
		} catch (Exception) {
			Debug.LogWarning ("other exception");
		}
	}
}
