/*
 * Animation-event handlers that pass clips to AudioPool.PlayLoop along with the object's x
 * position, emit particles or activate an object, while OnEnable can move the mesh onto the
 * Foreground sorting layer. Each sound passes a key from ClipName, and StopAllSounds reuses those
 * keys with a null clip.
 */
using UnityEngine;

public class AnimatorFunctions : MonoBehaviour {

	[SerializeField]
	private AudioClip audioClip1;

	[SerializeField]
	private AudioClip audioClip2;

	[SerializeField]
	private AudioClip audioClip3;

	[SerializeField]
	private AudioClip audioClip4;

	[SerializeField]
	private AudioClip[] audioClipVariations;

	[SerializeField]
	private bool setToForeground;

	[SerializeField]
	private GameObject activateObject;

	[SerializeField]
	private ParticleSystem particles;

	[SerializeField]
	private int emitAmount;

	public void OnEnable () {
		// Only a MeshRenderer is changed; objects without one keep their sorting.
		if (setToForeground && GetComponent<MeshRenderer> ()) {
			GetComponent<MeshRenderer> ().sortingLayerName = "Foreground";
			GetComponent<MeshRenderer> ().sortingOrder = 5;
		}
	}

	void PlaySound1(){
		AudioPool.PlayLoop (audioClip1, ClipName(1), 1f, 1f, audioClip1.length + 1, false, 1, true, transform.position.x);
	}

	void PlaySound2(){
		AudioPool.PlayLoop (audioClip2, ClipName(2), 1f, 1f, audioClip2.length + 1, false, 1, true, transform.position.x);
	}

	void PlaySound3(){
		AudioPool.PlayLoop (audioClip3, ClipName(3), 1f, 1f, audioClip3.length + 1, false, UnityEngine.Random.Range (0.7f, 1.1f), true, transform.position.x);
	}

	void PlaySound4(){
		AudioPool.PlayLoop (audioClip4, ClipName(4), 1f, 1f, audioClip4.length + 1, false, 1, true, transform.position.x);
	}

	void PlayVariations(){
		// The int overload of Random.Range excludes its upper bound, so every index from 0 to
		// Length - 1 can be picked.
		var clip = audioClipVariations [UnityEngine.Random.Range (0, audioClipVariations.Length)];
		AudioPool.PlayLoop (clip, ClipName(5), 1f, 1f, clip.length + 1, false, UnityEngine.Random.Range(0.8f, 1.1f), true, transform.position.x);
	}

	void PitchVariation(){
	}

	void StopAllSounds(){
		for (int i = 1; i <= 5; i++) {
			AudioPool.PlayLoop (null, ClipName(i), 1f, 0f, 0f, false, 1f, false, 0f);
		}
	}

	/// <summary>
	/// An object named Door gives Door1 for PlaySound1 and Door5 for PlayVariations.
	/// </summary>
	string ClipName(int i){
		return name + i.ToString ();
	}

	void EmitParticles(){
		particles.Emit (emitAmount);
	}

	void ActivateObject(){
		activateObject.SetActive (true);
	}
}
