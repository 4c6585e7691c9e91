/*
 * Keeps tag names as constants so lookups and comparisons share one spelling.
 */
using UnityEngine;

public class Tags {
	
	public const string cam = "MainCamera";
	public const string player = "Player";
	public const string gameController = "GameController";
	public const string enemy = "Enemy";
	public const string bullet = "Bullet";
}
