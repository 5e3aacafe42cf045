/*
 * Plain data for one tile: its color, number, joker flag and a table flag. The table flag starts
 * false.
 */
using UnityEngine;

public class RumiBlockEntityInfo {
	public int color;
	public int number;

	public bool table;
	public bool isJoker;

	public RumiBlockEntityInfo(int color, int number, bool isJoker=false) {
		this.color = color;
		this.number = number;
		this.table = false;
		this.isJoker = isJoker;
	}

	public void Dump() {
		MyLogger.Log("DEBUG","Block (" + color + ")(" + number + ")");
	}

	public void Initialize() {
		return;
	}
}
