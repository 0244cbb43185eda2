/*
 * Builds a camera configuration name from a view (Default, Distant or Top) plus a suffix that is
 * "Car" while driving and empty on foot. Each change pushes that name to whichever camera mode
 * CameraManager currently holds.
 */
using UnityEngine;
using RG_GameCamera.Modes;
using dalreno;

public class GameCamera : Singleton<GameCamera> {
	CameraMode currentCamera;

	private string gameMode = string.Empty;
	private string cameraMode = "Default";

	/// <summary>
	/// Cycles Default, Distant, Top and back to Default, so from Default in car mode the name sent
	/// is "DistantCar".
	/// </summary>
	public void ToggleCameraModes() {
		switch( cameraMode ) {
		case "Default":
			cameraMode = "Distant";
			break;
		case "Distant":
			cameraMode = "Top";
			break;
		case "Top":
			cameraMode = "Default";
			break;
		}
		currentCamera = RG_GameCamera.CameraManager.Instance.GetCameraMode();
		currentCamera.SetCameraConfigMode( cameraMode + gameMode );
	}

	public void SetTarget( Transform target ) {
		RG_GameCamera.CameraManager.Instance.SetCameraTarget( target );
	}

	public void SetCarMode() {
		gameMode = "Car";
		currentCamera = RG_GameCamera.CameraManager.Instance.GetCameraMode();
		currentCamera.SetCameraConfigMode( cameraMode + gameMode );
	}

	public void SetPlayerMode() {
		gameMode = string.Empty;
		currentCamera = RG_GameCamera.CameraManager.Instance.GetCameraMode();
		currentCamera.SetCameraConfigMode( cameraMode + gameMode );
	}
}
