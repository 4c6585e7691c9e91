/*
 * Registers GameScene.Build as scene 0 and requests a load, which only takes effect at the start
 * of the first Engine.Frame, so the scene exists once the first valid command runs; each valid
 * line then steps the engine and prints one status line.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

// Plays Unity's part: loads the scene, then reads one command a line, the keys held (any of A, D, E, R,
// or - for none) and how many frames, runs those frames and prints the state of the game.
SceneManager.scenes[0] = GameScene.Build;
SceneManager.LoadScene(0);
for(string line; (line = Console.ReadLine()) != null;){
	// The appended "1" is the default count: "d" runs one frame, "d 5" still reads 5 from the
	// second word, and a blank line leaves one word and is skipped.
	string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries).Append("1").ToArray();
	if(words.Length == 1) continue;
	// Only the outer dashes are trimmed, so "-" means no keys while "a-d" keeps a dash whose
	// lookup fails; an unknown letter gives index -1, which the next check rejects.
	KeyCode[] keys = words[0].Trim('-').Select(c => (KeyCode)Array.IndexOf(Enum.GetNames<KeyCode>(), char.ToUpper(c) + "")).ToArray();
	if(!int.TryParse(words[1], out int frames) || frames < 1 || keys.Contains((KeyCode)(-1))){
		Console.WriteLine($"skipped '{line}': keys are any of A, D, E, R or -, then a count of frames");
		continue;
	}
	for(int i = 0; i < frames; i++) Engine.Frame(keys);

	GameController gc = UnityEngine.Object.FindObjectsOfType<GameController>()[0];
	Camera cam = gc.mainCam;
	GameObject player = GameObject.FindGameObjectWithTag(Tags.player);
	string status = $"t={Time.time:0.00} {(cam.orthographicSize == gc.roomSize ? "lady room" : "main area")} | player {Show(player)}"
		+ $" health {player.GetComponent<Health>().curHealth} canWalk {player.GetComponent<PlayerScript>().canWalk} | machine {gc.machine.curPower}";
	foreach (GameObject robot in new[] { "Robot1", "Robot2" }.Select(GameObject.Find)){
		string state = new[] { "Walk", "Still" }.FirstOrDefault(robot.GetComponent<Animator>().GetBool);
		status += $" | {robot.name}" + (robot.GetComponent<Power>() != null ? $" {Show(robot)} {state}" : " dead");
	}
	status += $" | camera x {cam.transform.position.x:0.0} size {cam.orthographicSize} | prompt "
		+ (UnityEngine.Object.FindObjectsOfType<InteractableObject>().FirstOrDefault(io => io.prompt.activeSelf)?.gameObject.name ?? "-");
	Console.WriteLine(status + (gc.gameOverScreen.activeSelf ? " | GAME OVER" : "") + (gc.winScreen.activeSelf ? " | YOU WIN" : ""));
}

static string Show (GameObject o) => $"({o.transform.position.x:0.0}, {o.transform.position.y:0.0}) power {o.GetComponent<Power>()?.curPower}";
