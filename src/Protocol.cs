/*
 * String constants naming server request routes, mostly slash-separated paths; Init is a bare
 * name.
 */
using UnityEngine;

public class Protocol {

	public const string Init = "Init";
	public const string Login = "front/login";
	public const string Rank = "score/ranking";
	public const string RankScoreUpdate = "score/update/score";
	public const string RankReset = "proxy/clearUserData";
	public const string ChangeName = "front/update/name";
	public const string ChangeIcon = "front/update/emblem";
}
