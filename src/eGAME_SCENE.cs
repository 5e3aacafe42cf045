/// <summary>
/// Scenes loaded through SceneLoadController; each name is the scene's name.
/// </summary>
public enum eGAME_SCENE
{
	Title_Ad,
	Game_Ad,
}
