/*
 * Builds every object in one pass, in an order the later steps rely on: the user layer names come
 * first, then the camera, a canvas holding both hidden end screens, and three inactive templates,
 * and only then the controller, player, machine, ladders, ground and two robots. The bar and
 * prompt templates sit in static fields that AddPower and AddInteractable read, so those helpers
 * must not run before Build fills them. Make places objects by world coordinates, and each
 * object's components are wired to the controller, the player and the bullet template as they are
 * made.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// Builds the scene in code, a blank SpriteRenderer for each sprite: the lady room at x = -50, the main area at 0.
public static class GameScene {
	static GameObject barPrefab, promptPrefab;

	public static void Build () {
		// Writes Player, Enemy and Ground into layer slots 8, 9 and 10, so the NameToLayer lookups
		// in Make find them; it has to come before any Make that names a layer.
		new[] { "Player", "Enemy", "Ground" }.CopyTo(LayerMask.layers, 8);

		Camera cam = Make("Main Camera", 0, 0, Tags.cam).AddComponent<Camera>();
		Transform canvas = Make("Canvas", 0, 0).transform;
		GameObject gameOverScreen = Make("GameOverScreen", 0, 0, parent: canvas), winScreen = Make("WinScreen", 0, 0, parent: canvas);
		gameOverScreen.SetActive(false);
		winScreen.SetActive(false);

		barPrefab = new GameObject("PowerBar", typeof(RectTransform), typeof(Slider));
		promptPrefab = new GameObject("Prompt", typeof(SpriteRenderer));
		GameObject bulletPrefab = new GameObject("Bullet", typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(BulletScript));
		bulletPrefab.AddComponent<CircleCollider2D>().radius = 0.1f;
		bulletPrefab.tag = Tags.bullet;
		// Unity's built-in Ignore Raycast layer: a robot neither looks nor feels its way through its own bullets.
		bulletPrefab.layer = 2;
		// Deactivated so the templates themselves are skipped by finds, messages and physics, and
		// only their copies take part.
		foreach (GameObject prefab in new[] { barPrefab, promptPrefab, bulletPrefab }) prefab.SetActive(false);

		GameController gc = Make("GameController", 0, 0, Tags.gameController).AddComponent<GameController>();
		gc.mainCam = cam;
		gc.mainCamPos = Make("MainCamPos", 0, 2).transform;
		gc.roomCamPos = Make("RoomCamPos", -50, 2).transform;
		gc.mainSize = 8;
		gc.roomSize = 5;
		gc.ladySpawnPoint = Make("LadySpawnPoint", -50, 0.5f).transform;
		gc.powerDecreaseSpeed = 1;
		gc.gameOverScreen = gameOverScreen;
		gc.winScreen = winScreen;

		GameObject player = Make("Player", 0, 0.5f, Tags.player, "Player");
		player.AddComponent<BoxCollider2D>();
		player.AddComponent<Rigidbody2D>();
		Health health = player.AddComponent<Health>();
		health.maxHealth = health.curHealth = 3;
		AddPower(player, 10, 0);
		player.AddComponent<PlayerScript>();
		// Make sets the parent before the position, so the world point (0, 0.5) equals the
		// player's own and the sprite sits at local offset zero.
		Make("Sprite", 0, 0.5f, parent: player.transform).AddComponent<SpriteRenderer>();

		GameObject machine = Make("Machine", -48, 0.5f);
		gc.machine = AddPower(machine, 10, 10);
		AddInteractable(machine, true, gc.machine.TransferFromPlayerToMe);
		AddInteractable(Make("RoomLadder", -52, 0.5f), false, () => gc.GoToRoom(false));

		// A 30 by 1 box centred at (0, -0.5): its top is y = 0 and it spans x from -15 to 15, so
		// the 1-unit boxes at y = 0.5 rest exactly on it.
		GameObject ground = Make("Ground", 0, -0.5f, layer: "Ground");
		ground.AddComponent<BoxCollider2D>().size = new Vector2(30, 1);
		Transform ladder = Make("MainLadder", -13, 0.5f).transform;
		// Seeded with the main ladder's point, (-13, 0.5), before any ladder has been used.
		gc.lastLadderPoint = ladder.position;
		AddInteractable(ladder.gameObject, false, () => { gc.SetLadderPoint(ladder); gc.GoToRoom(true); });

		for(int i = 0; i < 2; i++){
			// Robots start at x = -4 and 6, each muzzle 0.7 to its right; the names Robot1 and
			// Robot2 are what the driver and the tests look up.
			GameObject robot = Make("Robot" + (i + 1), i * 10 - 4, 0.5f, Tags.enemy, "Enemy");
			robot.AddComponent<BoxCollider2D>();
			robot.AddComponent<Rigidbody2D>();
			robot.AddComponent<Animator>();
			AddPower(robot, 5, 5);
			RobotEnemy enemy = robot.AddComponent<RobotEnemy>();
			enemy.target = player.transform;
			enemy.shootObj = Make("Muzzle", i * 10 - 3.3f, 0.5f, parent: robot.transform).transform;
			enemy.bulletPrefab = bulletPrefab;
			AddInteractable(robot, true, enemy.Drain, () => enemy.BeingDrained = false);
		}
	}

	static GameObject Make (string name, float x, float y, string tag = "Untagged", string layer = "Default", Transform parent = null) {
		GameObject o = new GameObject(name);
		o.tag = tag;
		o.layer = LayerMask.NameToLayer(layer);
		o.transform.parent = parent;
		o.transform.position = new Vector3(x, y, 0);
		return o;
	}

	static Power AddPower (GameObject o, int max, int cur) {
		Power p = o.AddComponent<Power>();
		p.maxPower = max;
		p.curPower = cur;
		p.barOffset = new Vector3(0, 1, 0);
		p.powerBarPrefab = barPrefab;
		return p;
	}

	static void AddInteractable (GameObject o, bool holdKey, UnityAction onInteracting, UnityAction onNotInteracting = null) {
		InteractableObject io = o.AddComponent<InteractableObject>();
		io.prompt = promptPrefab;
		io.promptOffset = new Vector2(0, 1.5f);
		io.tagToActivate = Tags.player;
		io.colRadius = 1.5f;
		io.holdKey = holdKey;
		io.onInteracting = new UnityEvent();
		io.onInteracting.AddListener(onInteracting);
		io.onNotInteracting = new UnityEvent();
		io.onNotInteracting.AddListener(onNotInteracting);
	}
}
