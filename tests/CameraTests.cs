using StandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// The cameras, in small scenes with an avatar the test moves (its controller off: Idle).
/// </summary>
public class CameraTests : GameTest {

	/// <summary>
	/// The controller is disabled so the avatar stays Idle, and the body is kinematic so physics
	/// does not move it: only the test's position writes move it.
	/// </summary>
	static GameObject avatar(Vector3 position) {
		GameObject player = Art.Object("Player", null, position);
		player.tag = "Player";
		player.layer = LayerMask.NameToLayer("Avatar");
		player.AddComponent<AvatarController>().enabled = false;
		player.AddComponent<Rigidbody2D>().isKinematic = true;
		player.AddComponent<CircleCollider2D>().radius = 0.35f;
		return player;
	}

	static GameObject camera(string name, Transform parent, Vector3 position) {
		GameObject go = Art.Object(name, parent, position);
		go.AddComponent<Camera>();
		return go;
	}

	/// <summary>
	/// Compares by straight-line distance, so the tolerance bounds all three axes together rather
	/// than each one.
	/// </summary>
	static void near(Vector3 expected, Vector3 actual, float tolerance = 0.001f) {
		Assert.True(Vector3.Distance(expected, actual) <= tolerance, "expected " + expected + ", got " + actual);
	}

	/// <summary>
	/// Moves by step before each frame, so after all frames the object has moved frames × step; 100
	/// steps of 0.1 lift it 10 units.
	/// </summary>
	static void move(GameObject go, Vector3 step, int frames) {
		for (int i = 0; i < frames; i++) {
			go.transform.position += step;
			Host.Step();
		}
	}

	[Fact]
	public void LevelCameraFollowsTheAvatarUpAndStaysBetweenTheLevelMarkers() {
		GameObject player = null, cam = null, gradient = null;
		LoadScene(() => {
			player = avatar(Vector3.zero);
			cam = camera("YOffsetSampledCamera", null, new Vector3(0, 5, -10));
			CameraControllerYOffsetSampled controller = cam.AddComponent<CameraControllerYOffsetSampled>();
			controller.vehicleGameObject = player;
			controller.yOffsetToYMotionUpCurve = AnimationCurve.Linear(-10f, 0.2f, 10f, 1.5f);
			controller.yOffsetToYMotionDownCurve = AnimationCurve.Linear(-10f, 1.5f, 10f, 0.2f);
			gradient = new GameObject("CameraGradient");
			Art.Object("DragToLevelBottom", null, new Vector3(0, -3, 0));
			Art.Object("DragToLevelTop", null, new Vector3(0, 40, 0));
		});
		// A 9:16 screen sizes as the narrowest design ratio: 10.8 units wide.
		float size = cam.GetComponent<Camera>().orthographicSize;
		// Half-height of the view: 10.8 / 0.5605 ≈ 19.27 units tall, so size ≈ 9.63.
		Assert.Equal(10.8f / 0.5605f / 2f, size, 0.02f);
		// The camera has taken the scene's CameraGradient object as its child.
		Assert.Same(cam.transform, gradient.transform.parent);
		// It starts with the bottom marker at the bottom of the screen.
		float bottom = -3f + size, top = 40f - size;
		// With size ≈ 9.63, bottom ≈ -3 + 9.63 = 6.63 and top ≈ 40 - 9.63 = 30.37, so each marker
		// lies on an edge of the view.
		Assert.Equal(bottom, cam.transform.position.y, 0.01f);

		move(player, new Vector3(0, 0.1f, 0), 100);
		// With the avatar at y 10, the camera must have risen at least 5 above its start. It must
		// not pass the height where the view's bottom edge reaches the avatar.
		Assert.InRange(cam.transform.position.y, bottom + 5f, player.transform.position.y + size);

		// An avatar at y 100 is far above the top marker, so after 1.5 s the camera rests clamped
		// at top.
		player.transform.position += new Vector3(0, 90f, 0);
		Host.Run(1.5f);
		Assert.Equal(top, cam.transform.position.y, 0.01f);

		// Down to y -50, below the bottom marker, so the camera is clamped at bottom again.
		player.transform.position += new Vector3(0, -150f, 0);
		Host.Run(1.5f);
		Assert.Equal(bottom, cam.transform.position.y, 0.01f);
	}

	[Fact]
	public void SecretLevelCameraRunsOnByItselfButInFollowModeWaitsForTheAvatar() {
		GameObject player = null, ahead = null, follow = null;
		LoadScene(() => {
			player = avatar(Vector3.zero);
			ahead = secretCamera("Ahead", false, player);
			follow = secretCamera("Follow", true, player);
		});
		// The size is a fixed 9.6 here, unlike the level camera's screen-derived size. The
		// gradient has moved from the rig onto the camera as its first child.
		Assert.Equal(9.6f, ahead.GetComponent<Camera>().orthographicSize, 0.001f);
		Assert.Equal("CameraGradient", ahead.transform.GetChild(0).name);
		Host.Run(1f);
		// The ahead camera (followPlayer false) moves right at its cameraXSpeed of 1 while the
		// avatar stands still.
		Assert.True(ahead.transform.position.x > 0.2f, "the camera of a secret level moves on");
		// The follow camera stays at its start while the avatar stands at the origin.
		near(new Vector3(0, 2, -10), follow.transform.position);

		player.transform.position = new Vector3(4, 0, 0);
		Host.Run(0.5f);
		// The avatar is 4 units to the right, so the follow camera has moved part or all of the
		// way towards it while its height stays at 2.
		Assert.InRange(follow.transform.position.x, 0.1f, 4f);
		Assert.Equal(2f, follow.transform.position.y);
	}

	/// <summary>
	/// Builds a rig named name + "Rig" holding the camera and a sibling CameraGradient. Both curves
	/// run linearly from -0.05 to 0.05 over offsets -1 to 1.
	/// </summary>
	static GameObject secretCamera(string name, bool followPlayer, GameObject player) {
		// The gradient is found beside the camera, under its rig.
		Transform rig = new GameObject(name + "Rig").transform;
		GameObject cam = camera(name, rig, new Vector3(0, 2, -10));
		new GameObject("CameraGradient").transform.SetParent(rig, false);
		CameraControllerSecretLevel controller = cam.AddComponent<CameraControllerSecretLevel>();
		controller.vehicleGameObject = player;
		controller.cameraXSpeed = 1f;
		controller.followPlayer = followPlayer;
		controller.xOffsetToYMotionUpCurve = AnimationCurve.Linear(-1f, -0.05f, 1f, 0.05f);
		controller.yOffsetToYMotionDownCurve = AnimationCurve.Linear(-1f, -0.05f, 1f, 0.05f);
		return cam;
	}

	[Fact]
	public void FlowCameraComesInFromTheExitThenFollowsOnlyTheAvatarsHeight() {
		GameObject player = null, cam = null;
		LoadScene(() => {
			player = avatar(Vector3.zero);
			Art.Object("Exit", null, new Vector3(0, 5, 0));
			cam = camera("FlowCamera", null, new Vector3(0, 1, -10));
			cam.AddComponent<CameraController>().flow_speed = 1f;
		});
		CameraController controller = cam.GetComponent<CameraController>();
		Assert.True(controller.isInIntro);
		// The intro starts just above the exit at y 5, not at the camera's placed height of 1.
		Assert.InRange(cam.transform.position.y, 5.5f, 6f);
		// The intro takes 0.2 seconds a unit: 1 second from the exit, 5 units away.
		Host.Run(1.05f);
		Assert.False(controller.isInIntro);
		// Back at its placed position once the intro has ended.
		near(new Vector3(0, 1, -10), cam.transform.position);

		// With the avatar at (3, 5), the camera keeps x at 0 and reaches y 6. That is the avatar's
		// height plus the 1-unit offset the camera had above it at the start.
		player.transform.position = new Vector3(3, 5, 0);
		Host.Run(1.5f);
		Assert.Equal(0f, cam.transform.position.x);
		Assert.Equal(6f, cam.transform.position.y, 0.05f);
	}

	[Fact]
	public void FollowerCamerasTrackTheAvatarsHeightOnlyAndTheDelayedOneWaitsAfterATouch() {
		GameObject player = null, delayed = null, inertial = null, resort = null, target = null;
		LoadScene(() => {
			player = avatar(Vector3.zero);
			delayed = camera("Delayed", null, new Vector3(0, 2, -10));
			delayed.AddComponent<CameraControllerDelayedLerped>();
			inertial = camera("Inertial", null, new Vector3(0, 0, -10));
			CameraControllerInertial inertia = inertial.AddComponent<CameraControllerInertial>();
			inertia.yOffsetToYMotionUpCurve = AnimationCurve.Linear(-1f, 0f, 1f, 0f);
			inertia.yOffsetToYMotionDownCurve = AnimationCurve.Linear(-1f, 0f, 1f, 0f);
			resort = camera("Resort", null, new Vector3(0, 2, -10));
			resort.AddComponent<Rigidbody2D>().gravityScale = 0f;
			resort.AddComponent<SpringJoint2D>();
			target = new GameObject("FlowTarget");
			target.AddComponent<Rigidbody2D>().isKinematic = true;
			resort.AddComponent<CameraControllerResort>().flow_target = target;
		});
		// The resort controller has connected its spring joint to the target's body.
		Assert.Same(target.GetComponent<Rigidbody2D>(), resort.GetComponentInChildren<SpringJoint2D>().connectedBody);

		// The avatar rises 5 units, and the delayed camera started 2 above it, so its goal is y 7.
		player.transform.position = new Vector3(3, 5, 0);
		Host.Run(0.4f);
		// Delayed: still for half a second after the level start (no touch yet).
		Assert.Equal(2f, delayed.transform.position.y);
		// At 1.6 s the delayed camera has caught up to y 7, and the flow target has reached about
		// 7.005.
		Host.Run(1.2f);
		Assert.Equal(7f, delayed.transform.position.y, 0.1f);
		Assert.True(inertial.transform.position.y > 1f, "the inertial camera moves up after the avatar");
		near(new Vector3(0, 7.005f, -10), target.transform.position);
		// The resort camera's spring has pulled it onto the target.
		near(target.transform.position, resort.transform.position, 0.05f);

		// A touch holds the delayed camera again for its delay.
		player.GetComponent<AvatarController>().lastTouchTime = Time.timeSinceLevelLoad;
		// After a touch just now, the avatar moves to y 10. The delayed camera holds at 7 for 0.4
		// s, then reaches 12 (10 + 2) within the next second.
		player.transform.position = new Vector3(3, 10, 0);
		Host.Run(0.4f);
		Assert.Equal(7f, delayed.transform.position.y, 0.1f);
		Host.Run(1f);
		Assert.Equal(12f, delayed.transform.position.y, 0.2f);
	}

	[Fact]
	public void RecordPanCameraFramesTheLevelBottomHidesThePlayAndPansUp() {
		GameObject cam = null, gradient = null, player = null, levelCamera = null;
		Transform listener = null;
		LoadScene(() => {
			Transform rig = new GameObject("Rig").transform;
			cam = camera("RecordCamera", rig, new Vector3(0, 0, -10));
			listener = Art.Object("Listener", cam.transform, cam.transform.position).transform;
			gradient = Art.Object("CameraGradient", rig, Vector3.zero);
			cam.AddComponent<RecordPanCamera>().audioListener = listener;
			Art.Object("DragToLevelBottom", null, new Vector3(0, -3, 0));
			levelCamera = new GameObject("YOffsetSampledCamera");
			player = Art.Object("Player", null, new Vector3(2, 1, 0));
		});
		// A fixed size of 9.6, as for the secret-level camera. By now it has also turned off the
		// level camera and the player.
		Assert.Equal(9.6f, cam.GetComponent<Camera>().orthographicSize, 0.001f);
		Assert.Same(cam.transform, gradient.transform.parent);
		Assert.False(levelCamera.activeSelf);
		Assert.False(player.activeSelf);
		// The bottom of the view sits on the marker (y -3), then the camera pans 0.03 a frame.
		float y = cam.transform.position.y;
		// -3 + 9.6 puts the view's bottom on the marker, and the extra 0.03 is one pan step
		// already made by the time the test reads it.
		Assert.Equal(-3f + 9.6f + 0.03f, y, 0.001f);
		// The listener was put at the player's spot (2, 1, 0) while the camera stood one pan step
		// lower, at y - 0.03. As the camera's child it has since moved up with it.
		near(new Vector3(2, 1 - (y - 0.03f), 10), listener.localPosition);
		Host.Step(60);
		// 60 frames at 0.03 each make 1.8 units.
		Assert.Equal(y + 1.8f, cam.transform.position.y, 0.001f);
	}
}
