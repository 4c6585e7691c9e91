/*
 * Plays the built scene under xUnit by calling Engine.Frame directly, with the keys held in each
 * frame. The constructor rebuilds scene 0 for each test and caches the controller and the player's
 * Transform, Power and Health; Run steps a set number of frames and RunUntil steps until a
 * condition holds. Engine state is static and Time.time is never reset between tests, so tests run
 * one at a time and timing checks measure from values taken inside the test. At 0.02 s a frame and
 * speed 5, the player moves 0.1 units a frame.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests {
	const KeyCode A = KeyCode.A, D = KeyCode.D, E = KeyCode.E;
	GameController gc;
	Transform player;
	Power power;
	Health health;

	/// <summary>
	/// Loading only takes effect inside the next frame, so Run(1) both builds the scene and runs
	/// every Start before the fields are looked up.
	/// </summary>
	public GameTests () {
		SceneManager.scenes[0] = GameScene.Build;
		SceneManager.LoadScene(0);
		Run(1);
		gc = Object.FindObjectsOfType<GameController>()[0];
		player = GameObject.FindGameObjectWithTag(Tags.player).transform;
		power = player.GetComponent<Power>();
		health = player.GetComponent<Health>();
	}

	static void Run (int frames, params KeyCode[] keys) {
		for(int i = 0; i < frames; i++) Engine.Frame(keys);
	}

	/// <summary>
	/// Returns how many frames ran, 0 when already done; after 1000 frames, 20 seconds of game
	/// time, the final assert fails.
	/// </summary>
	static int RunUntil (Func<bool> done, params KeyCode[] keys) {
		int frames = 0;
		while(!done() && frames++ < 1000) Engine.Frame(keys);
		Assert.True(done());
		return frames;
	}

	static GameObject Robot (int n) => GameObject.Find("Robot" + n);
	static BulletScript[] Bullets => Object.FindObjectsOfType<BulletScript>();
	static bool Shows (GameObject robot, string state) => robot.GetComponent<Animator>().GetBool(state);

	// Out of the main ladder's cover, 10 units left of the robots.
	void GoToMainArea (int steps = 30) {
		// Ten A frames take the player from -50 to -51, within 1.5 of the room ladder at -52, and
		// the single E frame presses there.
		Run(10, A);
		Run(1, E);
		Run(steps, D);
	}

	[Fact]
	public void Start_puts_camera_and_player_in_the_lady_room () {
		Assert.Equal(gc.ladySpawnPoint.position, player.position);
		Assert.Equal(gc.roomCamPos.position, gc.mainCam.transform.position);
		Assert.Equal(gc.roomSize, gc.mainCam.orthographicSize);
	}

	[Fact]
	public void Machine_runs_down_one_unit_a_second_and_the_game_is_lost_once () {
		GoToMainArea();
		Run(15);
		Assert.Equal(9, gc.machine.curPower);
		RunUntil(() => gc.gameOverScreen.activeSelf);
		Assert.Equal(0, gc.machine.curPower);
		Assert.Equal(gc.ladySpawnPoint.position, player.position);
		// After the reset to -50, 60 frames of D at 0.1 units each move the player 6 units, to
		// -44.
		Run(60, D);
		Assert.Equal(-44, player.position.x, 3);
	}

	[Fact]
	public void Draining_every_robot_wins () {
		GoToMainArea(0);
		RunUntil(() => gc.winScreen.activeSelf, D, E);
		Assert.Empty(Object.FindObjectsOfType<RobotEnemy>());
		Assert.Equal(gc.ladySpawnPoint.position, player.position);
	}

	[Fact]
	public void R_reloads_the_scene () {
		Run(60, D);
		Run(1, KeyCode.R);
		Run(1);
		GameController fresh = Object.FindObjectsOfType<GameController>()[0];
		Assert.NotSame(gc, fresh);
		Assert.Equal(10, fresh.machine.curPower);
	}

	[Fact]
	public void Ladders_switch_rooms_on_a_press_and_the_camera_eases_after_the_player () {
		Run(10, A);
		Run(5, E);
		Assert.Equal(gc.mainSize, gc.mainCam.orthographicSize);
		Run(20, D);
		Assert.InRange(gc.mainCam.transform.position.x, player.position.x + 0.1f, gc.mainCamPos.position.x - 0.1f);
		Assert.Equal(gc.mainCamPos.position.y, gc.mainCam.transform.position.y);
		Run(20, A);
		Run(1, E);
		Assert.Equal(gc.ladySpawnPoint.position, player.position);
		Assert.Equal(gc.roomSize, gc.mainCam.orthographicSize);
	}

	[Fact]
	public void Player_walks_left_and_right () {
		Run(10, D);
		// 10 frames at 0.1 units move the player from -50 to -49; 20 frames of A then take it to
		// -51.
		Assert.Equal(-49, player.position.x, 3);
		Run(20, A);
		Assert.Equal(-51, player.position.x, 3);
	}

	[Fact]
	public void Robots_patrol_and_turn_at_the_edge_and_at_a_wall () {
		Transform first = Robot(1).transform, second = Robot(2).transform;
		Assert.True(Shows(second.gameObject, "Walk"));
		RunUntil(() => second.localScale.x < 0);
		Assert.Equal(12, second.position.x, 0.1f);
		RunUntil(() => first.localScale.x < 0);
		Assert.InRange(second.position.x - first.position.x, 3, 5.5f);
	}

	[Fact]
	public void A_robot_that_sees_the_player_stops_and_fires_every_second () {
		GoToMainArea();
		GameObject robot = Robot(1);
		RunUntil(() => Shows(robot, "Still"));
		float x = robot.transform.position.x;
		Assert.True(Bullets.Single().GetComponent<Rigidbody2D>().velocity.x < 0);
		// One frame is 0.02 s, so the frames until the bullet goes plus those until the next
		// appears, 49 to 52, make about one second between shots.
		Assert.InRange(RunUntil(() => Bullets.Length == 0) + RunUntil(() => Bullets.Length == 1), 49, 52);
		Assert.Equal(x, robot.transform.position.x);
	}

	[Fact]
	public void Bullets_take_one_health_and_go_on_a_hit_or_after_ten_seconds () {
		Robot(2).GetComponent<RobotEnemy>().Shoot();
		BulletScript stray = Bullets.Single();
		float shot = Time.time;
		GoToMainArea();
		RunUntil(() => Bullets.Length == 2);
		RunUntil(() => Bullets.Length == 1);
		Assert.Equal(2, health.curHealth);
		// Ten more frames are 0.2 s, so the stray must go between 9.9 and about 10.1 seconds after
		// it was fired.
		RunUntil(() => Time.time > shot + 9.9f);
		Assert.Contains(stray, Bullets);
		Run(10);
		Assert.DoesNotContain(stray, Bullets);
	}

	[Fact]
	public void At_zero_health_the_player_revives_empty_red_and_stuck_for_a_second () {
		power.AdjustPower(5);
		GoToMainArea();
		RunUntil(() => health.curHealth == 1);
		RunUntil(() => health.curHealth != 1);
		SpriteRenderer[] sprites = player.GetComponentsInChildren<SpriteRenderer>();
		Assert.Equal(3, health.curHealth);
		Assert.Equal(0, power.curPower);
		Assert.Equal(Color.red, sprites.Single().color);
		float x = player.position.x;
		// 45 frames are 0.9 s with no movement; within 10 more, by 1.1 s, the player walks again.
		Run(45, D);
		Assert.Equal(x, player.position.x);
		Run(10, D);
		Assert.NotEqual(x, player.position.x);
		Run(150);
		Assert.Equal(Color.white, sprites.Single().color);
	}

	[Fact]
	public void Holding_E_at_a_robot_drains_and_stops_it_until_it_dies () {
		GoToMainArea(0);
		GameObject robot = Robot(1);
		Power robotPower = robot.GetComponent<Power>();
		int bars = Object.FindObjectsOfType<Slider>().Length;
		RunUntil(() => robotPower.curPower < 5, D, E);
		float x = robot.transform.position.x;
		Run(2, E);
		Assert.Equal(2, robotPower.curPower);
		Assert.Equal(x, robot.transform.position.x);
		Assert.Equal(3, health.curHealth);
		Run(3);
		Assert.Equal(2, health.curHealth);
		RunUntil(() => robot.GetComponent<RobotEnemy>() == null, E);
		// Draining the robot's full 5 leaves the player, who started this test at 0, with 5.
		Assert.Equal(5, power.curPower);
		Assert.True(Shows(robot, "Dead"));
		Assert.Equal(bars - 1, Object.FindObjectsOfType<Slider>().Length);
		Assert.Empty(robot.transform.GetComponentsInChildren<SpriteRenderer>());
	}

	[Fact]
	public void Holding_E_at_the_machine_moves_the_players_power_into_it () {
		Run(60);
		power.AdjustPower(3);
		// The machine starts full at 10, so the player's units leave without raising the machine.
		RunUntil(() => power.curPower < 3, D, E);
		Assert.Equal(10, gc.machine.curPower);
	}

	[Fact]
	public void Each_power_has_a_bar_over_its_object () {
		Run(60);
		Slider[] bars = GameObject.Find("Canvas").transform.GetComponentsInChildren<Slider>();
		Power[] powers = Object.FindObjectsOfType<Power>();
		Assert.Equal(powers.Length, bars.Length);
		// Each bar's screen position must equal the camera's projection of its object's position
		// plus barOffset, one unit up.
		foreach (Power p in powers) Assert.Contains(bars, b => b.minValue == 0 && b.maxValue == p.maxPower && b.value == p.curPower
			&& b.transform.position.Equals(gc.mainCam.WorldToScreenPoint(p.transform.position + p.barOffset)));
	}

	[Fact]
	public void The_prompt_shows_while_the_player_is_inside () {
		GameObject prompt = gc.machine.GetComponent<InteractableObject>().prompt;
		Assert.False(prompt.activeSelf);
		Run(5, D);
		Assert.True(prompt.activeSelf);
		Run(10, A);
		Assert.False(prompt.activeSelf);
	}

	[Fact]
	public void Extensions_library () {
		var tries = Enumerable.Range(0, 200);
		// 200 draws make missing either outcome very unlikely.
		Assert.Equal(new[] { false, true }, tries.Select(_ => Extensions.RandomBool()).Distinct().Order());
		Assert.Equal(new[] { -1, 1 }, tries.Select(_ => Extensions.RandomPlusMinus()).Distinct().Order());
		Assert.Equal(new[] { 1, -1, 0 }, new[] { 2f, -0.5f, 0f }.Select(v => v.OneMinusOneOrZero()));
		Transform a = new GameObject().transform, b = new GameObject().transform;
		a.localScale = new Vector3(2, 2, 1);
		a.SetPosition(new Vector3(3, 1, 0));
		b.parent = a;
		b.SetLocalPosition(new Vector3(-1, 0, 0));
		var list = new[] { a, b }.ToList();
		Assert.Same(a, list.LastItem(-1));
		// b's world point is a's (3, 1) plus a's scale 2 times b's local (-1, 0), giving (1, 1).
		Assert.Equal(new[] { a.GetPosition(), new Vector3(1, 1, 0) }, list.GetPositions());
		Assert.Equal(b.GetLocalPosition(), list.GetLocalPositions()[1]);
		Assert.Equal(new Vector3(-1, 0, 0), b.GetRelativePosition(a));
		Assert.Equal(list.Select(t => t.GetRelativePosition(a)), list.GetRelativePositions(a));
		// The expected (1, 0) is b's world point (1, 1) minus the given (0, 1).
		Assert.Equal(new Vector2(1, 0), b.GetDirection2D(new Vector2(0, 1)));
		b.LookAt2D(new Vector2(1, 3));
		// From (1, 1) the target (1, 3) lies straight up, so b's right axis ends up pointing along
		// +y.
		Assert.Equal(1, b.right.y, 4);
	}

	[Fact]
	public void Power_clamps_and_TransferPower_moves_nothing_from_empty_and_loses_the_unit_into_full () {
		power.AdjustPower(20);
		// The player's 20 is clamped to 10; moving one unit into the full machine costs the player
		// a unit but leaves the machine at 10.
		gc.TransferPower(power, gc.machine);
		Assert.Equal(9, power.curPower);
		Assert.Equal(10, gc.machine.curPower);
		gc.machine.AdjustPower(-20);
		// From the emptied machine nothing moves, so the player keeps 9.
		gc.TransferPower(gc.machine, power);
		Assert.Equal(0, gc.machine.curPower);
		Assert.Equal(9, power.curPower);
	}

	[Fact]
	public void Health_caps_at_max_and_takes_no_damage_while_invincible () {
		health.AdjustHealth(2);
		Assert.Equal(3, health.curHealth);
		health.AdjustHealth(-3);
		health.AdjustHealth(-1);
		Assert.Equal(3, health.curHealth);
	}

	[Theory]
	[InlineData(-5, 0.5f)]
	[InlineData(6, -2)]
	public void A_robot_sees_no_player_behind_it_or_through_the_ground (float dx, float y) {
		GameObject robot = Robot(2);
		// Case one puts the player 5 to the robot's left at its height; case two puts it 6 to the
		// right at y = -2, below the ground box spanning y -1 to 0.
		player.position = new Vector3(robot.transform.position.x + dx, y, 0);
		Run(10);
		Assert.False(Shows(robot, "Still"));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void Only_the_first_end_screen_shows (bool winFirst) {
		Action win = () => {
			// Five drains match each robot's 5 units of power; the loss takes 9 from a machine of
			// at most 10, and each 110-frame run is 2.2 s.
			foreach (RobotEnemy r in Object.FindObjectsOfType<RobotEnemy>()) for(int i = 0; i < 5; i++) r.Drain();
		}, lose = () => gc.machine.AdjustPower(-9);
		(winFirst ? win : lose)();
		Run(110);
		(winFirst ? lose : win)();
		Run(110);
		Assert.Equal(winFirst, gc.winScreen.activeSelf);
		Assert.Equal(!winFirst, gc.gameOverScreen.activeSelf);
	}
}
