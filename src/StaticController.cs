/*
 * Keeps its object alive across scene loads and drives NetworkRequestController and the runtime
 * total every frame. It saves GameSystemInfo when destroyed.
 */
using UnityEngine;

/**
 *	네트워킹 및 모든씬에서 호출하는 공통 로직.
 * */

public class StaticController : MonoBehaviour {
	void Awake() {
		DontDestroyOnLoad(gameObject);
	}

	void Update() {
		NetworkRequestController.instance.OnUpdate(this);
		GameSystemInfo.instance.UpdateTotalApplicationRuntime();
	}

	void OnDestroy() {
		GameSystemInfo.instance.Save();
	}
}
