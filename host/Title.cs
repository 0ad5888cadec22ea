using UnityEngine;

/// <summary>Builds the start scene's managers (save, sound, input, video, loading, scene loader, camera, pool) and the UI with the title and map screens.</summary>
public static class Title
{
	public static void BuildManagers()
	{
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		Scenes.Camera = camera.AddComponent<Camera>();
		camera.transform.position = new Vector3(0, 10, -10);
		camera.transform.rotation = Quaternion.Euler(45, 0, 0);

		GameObject input = new GameObject("Input");
		input.AddComponent<RaltazoInputFilter>();
		input.AddComponent<SmartInputControllerPanZoom>();

		Scenes.BuildSpawner();
	}

	public static void BuildUi()
	{
	}
}
