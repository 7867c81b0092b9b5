using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
public class StepperLibrary : MonoBehaviour {
    public static StepperLibrary sl;

    //list of predefined stepper objects
    public List<StepperObject> stepperPresets = new List<StepperObject>();

    //sets up all of the particles when the first player gets instantiated
    bool particlesSet = false;

    [System.Serializable]
    public class StepperObject {
        public string name;//name of material in player
        public List<AudioClip> stepSounds = new List<AudioClip>();//list of step sounds
        public List<AudioClip> jumpSounds = new List<AudioClip>();//list of steps for jump
        public List<AudioClip> landSounds = new List<AudioClip>();//steps for landing
        public AudioClip slideSound;//sound for slide

        public Transform particlePrefab;//step particles
        public Transform slidePrefab;//footprint particles for slide

        //emitters location in player to change sounds/particles
        [HideInInspector]
        public ParticleSystem stepEmitter, poofEmitter, slideEmitter;

        public AudioClip RandomStepSound() {
            return stepSounds[Random.Range(0, stepSounds.Count)];
        }

        public AudioClip RandomJumpSound() {
            return jumpSounds[Random.Range(0, jumpSounds.Count)];
        }

        public AudioClip RandomLandSound() {
            return landSounds[Random.Range(0, landSounds.Count)];
        }

    }

    void Start() {
        if (!sl) {
            sl = this;
        }
    }

    void Update() {
        //create particles once
        if (particlesSet) { return; }
        if (!NewPlayer.p) { return; }//need player to setup particles on spine skeleton
        for (int i = 0; i < stepperPresets.Count; i++) {
            CreateParticles(stepperPresets[i], stepperPresets[i].slidePrefab);//create particles for object
        }
        particlesSet = true;//dont run again
    }

    void CreateParticles(StepperObject s, bool makeSlideEmitter) {
        //for each object create all particles coresponding to this material
        //use a dynamic list to add second slide particle list if needed

        List<BoneFollower> followers = new List<BoneFollower>();
        List<GameObject> prefabs = new List<GameObject>();

        //this stuff is a little bit funky but it allows for keeping all particles for a material in one list incase of multiple particles (mist, scrape, slide, etc.)
        prefabs.Add(Instantiate(s.particlePrefab, NewPlayer.p.transform).gameObject);//all material follow particles location on skeleton
        followers.Add(prefabs[0].GetComponent<BoneFollower>());
        prefabs[0].name = s.name + " Emitter";
        if (makeSlideEmitter) {
            prefabs.Add(Instantiate(s.slidePrefab, NewPlayer.p.transform).gameObject);
            followers.Add(prefabs[1].GetComponent<BoneFollower>());
            prefabs[1].name = s.name + " Slide Emitter";
        }

        for (int i = 0; i < followers.Count; i++) {
            //add bonefollowers to follow skeleton location
            if (!followers[i]) {//need to add component for player particles to follow location
                followers[i] = (BoneFollower)prefabs[i].AddComponent(typeof(BoneFollower));
            }
            followers[i].skeletonRenderer = NewPlayer.p.transform.Find("Spine GameObject (PeteSkeleton)").GetComponent<Spine.Unity.SkeletonRenderer>();//biggest bonefollower headache, needs to be skeleton renderer and not skeleton animator
            followers[i].boneName = "Base";//need to put this on base because it gets reset from other bones
            followers[i].followBoneRotation = false;//dont do any of the extra stuff
            followers[i].followZPosition = false;
            followers[i].followLocalScale = false;
            followers[i].followSkeletonFlip = false;
        }
        s.stepEmitter = prefabs[0].GetComponent<ParticleSystem>();//set items to easily read regular step and slide step particles
        s.poofEmitter = prefabs[0].transform.Find("Step Poof Emitter").GetComponent<ParticleSystem>();
        if (makeSlideEmitter) {
            s.slideEmitter = prefabs[1].GetComponent<ParticleSystem>();
        }
    }
}
