/*
 * Drives a vehicle's audio from its physics state: engine pitch and volume follow RPM, throttle
 * and nitro, four looping per-wheel sources follow tyre slide and surface type, and one-shot
 * sources play impacts, ricochets and the nitro start. Update does nothing until the
 * VehiclePhysics fetched in Start reports Initialized, then calls Init once to create every
 * AudioSource. PlayCollisionSound, OnCollision, Shooted and ResetSounds all dereference those
 * sources, so they need that first initialized Update to have run. engineVolumeCoeff is shared
 * state: FinalSceneStarted sets it to 0.4, OnLevelStarted resets it to 1, and Update multiplies
 * engine and tyre volumes by it every frame. Sources are started through
 * SoundsManager.Instance.PlaySource rather than directly.
 */
using System;
using System.Collections.Generic;
using DALTETEC.Math;
using DALTETEC.Racing;
using DALTETEC.VFX;
using UnityEngine;

public class OTR_VehicleSounds : MonoBehaviour {
    public AudioClip engineClip;
    public AudioClip outOfTrackClip;
    public AudioClip[] slideClips;
    public AudioClip[] impactClips;
    public AudioClip[] ricochetClips;
    public AudioClip nitroStartClip;
    public AudioClip nitroLoopClip;
    /// <summary>
    /// One looping slide source per wheel; list index i matches GetWheelGraphics(i),
    /// GetTyreSlide(i) and the other per-wheel queries in Update, which reads indices 0 to 3.
    /// </summary>
    protected List<AudioSource> sources;
    /// <summary>
    /// Init adds exactly one layer, but the loops in Update and ResetSounds work for any count.
    /// </summary>
    protected List<EngineSoundData> engineSoundDatas;
    protected AudioSource outOfTrackSource;
    protected AudioSource collisionSource;
    protected AudioSource ricochetSource;
    protected AudioSource nitroStartSource;
    protected AudioSource nitroLoopSource;
    protected VehiclePhysics vehiclePhysics;
    protected bool initialized;
    /// <summary>
    /// Starts far in the past so the very first collision passes the one-second gap check in
    /// OnCollision.
    /// </summary>
    protected float lastCollisionTime = -1000f;
    /// <summary>
    /// Scales engine and tyre volumes after they are computed; 1 is full volume, 0.4 after
    /// FinalSceneStarted.
    /// </summary>
    protected float engineVolumeCoeff = 1f;

    /// <summary>
    /// Only changes the coefficient; Update applies it on its next pass.
    /// </summary>
    void OnLevelStarted() {
        engineVolumeCoeff = 1;
    }

    void Start() {
        vehiclePhysics = gameObject.GetComponent<VehiclePhysics>();
    }

    public void Init() {
        sources = new List<AudioSource>();
        AudioSource src;

        // Each slide source is added to that wheel's graphics object so it sounds from the wheel.
        // It starts silent on slideClips[0], so slideClips must not be empty, and Update later
        // swaps the clip and sets the volume.
        for(int i=0; i<4; i++) {
            var wheelTransform = vehiclePhysics.GetWheelGraphics(i);
            src = wheelTransform.gameObject.AddComponent<AudioSource>();
            src.playOnAwake = false;
            src.clip = slideClips[0];
            src.loop = true;
            src.volume = 0;
            src.rolloffMode = AudioRolloffMode.Linear;
            src.minDistance = 10;
            src.maxDistance = 30;
            src.velocityUpdateMode = AudioVelocityUpdateMode.Fixed;
            sources.Add(src);
            SoundsManager.Instance.PlaySource(src);
        }
        
        engineSoundDatas = new List<EngineSoundData>();
        DALTETEC.Racing.Engine engine = vehiclePhysics.Engine;
        
        // Single engine layer: minRPM and fullGainMinRPM are both 1, and maxRPM and fullGainMaxRPM
        // are both RPMLimit+1000. The fade ramps in Update therefore never apply, and gain is 1
        // inside that range and 0 outside it. For example, with RPMLimit 7000, RPM 8500 gives gain
        // 0. sampleRPM 5000 sets the pitch reference.
        EngineSoundData eg1 = new EngineSoundData(1.0f, engine.RPMLimit + 1000, 5000.0f, 1.0f, engine.RPMLimit + 1000, EngineSoundData.PowerType.BOTH);
        src = gameObject.AddComponent<AudioSource>();
        src.playOnAwake = false;
        src.clip = engineClip;
        src.loop = true;
        src.volume = 0;
        src.rolloffMode = AudioRolloffMode.Linear;
        src.minDistance = 0;
        src.maxDistance = 60;
        src.velocityUpdateMode = AudioVelocityUpdateMode.Fixed;
		// Started silent; Update sets the volume and pitch every frame.
		SoundsManager.Instance.PlaySource(src); 
        
        eg1.audioSource = src;
        engineSoundDatas.Add(eg1);

        /// SOUNDS

        outOfTrackSource = gameObject.AddComponent<AudioSource>();
        // The out-of-track, collision, nitro and ricochet sources are configured here but not
        // started; Update and the event methods start them later. impactClips and ricochetClips
        // must each have at least one entry, or index 0 below throws.
        outOfTrackSource.playOnAwake = false;
        outOfTrackSource.clip = outOfTrackClip;
        outOfTrackSource.loop = true;
        outOfTrackSource.volume = 40;
        outOfTrackSource.rolloffMode = AudioRolloffMode.Linear;
        outOfTrackSource.minDistance = 6;
        outOfTrackSource.maxDistance = 30;
        outOfTrackSource.velocityUpdateMode = AudioVelocityUpdateMode.Fixed;

        collisionSource = gameObject.AddComponent<AudioSource>();
        collisionSource.playOnAwake = false;
        collisionSource.clip = impactClips[0];
        collisionSource.loop = false;
        collisionSource.volume = 8;
        collisionSource.rolloffMode = AudioRolloffMode.Linear;
        collisionSource.minDistance = 5;
        collisionSource.maxDistance = 25;
        collisionSource.velocityUpdateMode = AudioVelocityUpdateMode.Fixed;

        
        nitroStartSource = gameObject.AddComponent<AudioSource>();
        nitroStartSource.playOnAwake = false;
        nitroStartSource.clip = nitroStartClip;
        nitroStartSource.loop = false;
        nitroStartSource.volume = 50;
        nitroStartSource.rolloffMode = AudioRolloffMode.Linear;
        nitroStartSource.minDistance = 5;
        nitroStartSource.maxDistance = 25;
        nitroStartSource.velocityUpdateMode = AudioVelocityUpdateMode.Fixed;
        
        nitroLoopSource = gameObject.AddComponent<AudioSource>();
        nitroLoopSource.playOnAwake = false;
        nitroLoopSource.clip = nitroLoopClip;
        nitroLoopSource.loop = true;
        nitroLoopSource.volume = 50;
        nitroLoopSource.rolloffMode = AudioRolloffMode.Linear;
        nitroLoopSource.minDistance = 5;
        nitroLoopSource.maxDistance = 25;
        nitroLoopSource.velocityUpdateMode = AudioVelocityUpdateMode.Fixed;

        ricochetSource = gameObject.AddComponent<AudioSource>();
        ricochetSource.playOnAwake = false;
        ricochetSource.clip = ricochetClips[0];
        ricochetSource.loop = false;
        ricochetSource.volume = 50;
        ricochetSource.rolloffMode = AudioRolloffMode.Linear;
        ricochetSource.minDistance = 5;
        ricochetSource.maxDistance = 25;
        ricochetSource.velocityUpdateMode = AudioVelocityUpdateMode.Fixed;
    }

    /// <summary>
    /// clipIndex is clamped into the array, so an out-of-range index plays the first or last clip.
    /// Volume is five times the relative speed; for example, 0.1 gives 0.5.
    /// </summary>
    public void PlayCollisionSound(float relVelocity, int clipIndex) {
        collisionSource.clip = impactClips[ Mathf.Clamp(clipIndex, 0, impactClips.Length - 1) ];
        collisionSource.volume = 1f*relVelocity*5;
        SoundsManager.Instance.PlaySource(collisionSource);
    }
    /// <summary>
    /// The nested ifs mean a sound needs all of these: relative speed above 1, more than one second
    /// since lastCollisionTime, a collider whose name does not start with "ramp", and an impact
    /// within the horizontal band. |dot with up| &lt; 0.6 means the direction is more than about 53
    /// degrees from vertical.
    /// </summary>
    public void OnCollision(Collision collision) {
        if(collision.relativeVelocity.magnitude > 1)
        if(TimeManager.Instance.MasterSource.TotalTime > lastCollisionTime + 1.0f) {
            if(collision.collider.gameObject.name.StartsWith("ramp")) {
                return;
            }
            if(Mathf.Abs(Vector3.Dot(collision.relativeVelocity.normalized, new Vector3(0,1,0))) < 0.6f) {
                // The integer Random.Range excludes its upper bound, so any impact clip can be
                // picked.
                this.PlayCollisionSound(collision.relativeVelocity.magnitude, UnityEngine.Random.Range(0, impactClips.Length));
            }
            
        }
        // Reached by every call except the ramp return, including slow or too-early contacts, so a
        // steady stream of contacts keeps pushing the one-second quiet window forward.
        lastCollisionTime = TimeManager.Instance.MasterSource.TotalTime;
    }

    public void OnExplosiveObjectCollision(float velocity) {
    }
    
    /// <summary>
    /// The integer Random.Range excludes its upper bound, so every ricochet clip can be chosen.
    /// Volume stays at the value set in Init.
    /// </summary>
    public void Shooted() {
        ricochetSource.clip = ricochetClips[UnityEngine.Random.Range(0, ricochetClips.Length)];
        SoundsManager.Instance.PlaySource(ricochetSource);
    }
    
    /// <summary>
    /// Stops the looping out-of-track and nitro sounds but only mutes the tyre and engine sources,
    /// which keep playing. The next Update recomputes their volumes from physics.
    /// </summary>
    public void ResetSounds() {
        outOfTrackSource.Stop();
        nitroLoopSource.Stop();
        foreach (var source in sources) {
            source.volume = 0;
        }
        // add the engine
        for (int i = 0; i < engineSoundDatas.Count; i++) {
            EngineSoundData data = engineSoundDatas[i];
            data.audioSource.volume = 0;
        }
    }

    /// <summary>
    /// Lowers engine and tyre volume for the final scene; the sources built by Init keep playing.
    /// </summary>
    void FinalSceneStarted()
    {
        engineVolumeCoeff = 0.4f;
    }

    void Update() {
        if (null == vehiclePhysics || !vehiclePhysics.Initialized) {
            return;
        }

        // The frame on which physics first reports Initialized only builds the sources and
        // returns, so audio starts following physics on the next frame.
        if (!initialized) {
            if(vehiclePhysics.Initialized) {
                initialized = true;
                Init();
            }
            return;
        }

        float rpm = vehiclePhysics.Engine.RPM;
        float throttle = Mathf.Abs(vehiclePhysics.Engine.Throttle);

        // A zero throttle is treated as 0.5. With no nitro, the BOTH gain is then 0.5*0.6+0.45 =
        // 0.75 instead of 0.45.
        if (Mathf.Abs(throttle) < float.Epsilon) {
            throttle = 0.5f;
        }

        float totVol = 0;
        bool onGround = vehiclePhysics.IsOnGround;
        
        for (int i = 0; i < engineSoundDatas.Count; i++) {
            EngineSoundData data = engineSoundDatas[i];

            float gain = 1.0f;
            // Gain rises linearly from 0 at minRPM to 1 at fullGainMinRPM and falls back to 0
            // between fullGainMaxRPM and maxRPM. The inner checks skip a zero-width ramp, which
            // would otherwise divide by zero.
            if (rpm < data.minRPM) {
                gain = 0.0f;
            } else if (rpm < data.fullGainMinRPM) {
                if (data.fullGainMinRPM > data.minRPM) {
                    gain *= (rpm - data.minRPM) / (data.fullGainMinRPM - data.minRPM);
                }
            }
            
            if (rpm > data.maxRPM) {
                gain = 0.0f;
            } else if (rpm > data.fullGainMaxRPM) {
                if (data.fullGainMaxRPM < data.maxRPM) {
                    gain *= (1.0f - ((rpm - data.fullGainMaxRPM) / (data.maxRPM - data.fullGainMaxRPM)));
                }
            }

            if (data.power == EngineSoundData.PowerType.BOTH) {
                // Reduces to (1 + 1.5*nitro)*throttle*0.6 + 0.45. With throttle 1, no nitro gives
                // 1.05 and nitro power 1 gives 1.95.
                gain *= (((1+vehiclePhysics.EngineNitroPower*(3-1.5f))*throttle*(1-0.4f)) + 0.45f);
            } else if (data.power == EngineSoundData.PowerType.ON) {
                gain *= throttle;
            } else if (data.power == EngineSoundData.PowerType.OFF) {
                gain *= (1f-throttle);
            }
            
            totVol += gain;
            // Pitch is rpm/sampleRPM + 0.18, so 5000 RPM plays at 1.18 and 2500 RPM at 0.68.
            float rpmFactor = rpm / data.sampleRPM;
            data.audioSource.pitch = rpmFactor + 0.18f;
            data.tmpVolume = gain;
        }
        
        // Second pass, because each layer's share needs totVol from all layers. A lone BOTH layer
        // uses its raw gain times 0.8: gain 1.05 gives 0.84, and 0.336 after FinalSceneStarted.
        for (int i = 0; i < engineSoundDatas.Count; i++) {
            EngineSoundData data = engineSoundDatas[i];
            // All gains zero mutes every layer and avoids dividing by zero in the shared-volume
            // branch.
            if (totVol == 0) {
                data.audioSource.volume = 0;
            } else if (engineSoundDatas.Count == 1 && data.power==EngineSoundData.PowerType.BOTH) {
                data.audioSource.volume = data.tmpVolume*(0.8f);
            } else {
                data.audioSource.volume = (data.tmpVolume / totVol)*(0.8f);
            }
            data.audioSource.volume *= engineVolumeCoeff;
        }

        bool slippingOverGrass = false;
        for (int i = 0; i < 4; i++) {
            float slideVal = vehiclePhysics.GetTyreSlide(i);

            float volumeMultiplier = 0.7f;
            float minPitch = 0.025f;

            AudioSource source = sources[i];
            var contactData = vehiclePhysics.GetWheelContactProperties(i);
            // A wheel with no contact data is treated as tarmac.
            ContactData.SurfaceType surfaceType = contactData == null ? ContactData.SurfaceType.TARMAC : contactData.TypeOfSurface;

            slippingOverGrass |= ContactData.SurfaceType.GRASS == surfaceType;
    
            // The SurfaceType value indexes slideClips, so clip order must follow the enum order;
            // surfaces past the end of the array fall back to the last clip.
            AudioClip newClip = slideClips[Mathf.Clamp((int)surfaceType, 0, slideClips.Length-1)];
            // The clip is swapped and restarted only when the surface changes, so the loop is not
            // restarted every frame.
            if (newClip != source.clip) {
                source.clip = newClip;
                SoundsManager.Instance.PlaySource(source);
            }
            var velocity = vehiclePhysics.GetWheelVelocity(i);

            // Uses the vehicle-wide IsOnGround, so an airborne car silences all four tyres at
            // once.
            source.volume = onGround ? (slideVal *volumeMultiplier) : 0;

            // At wheel speed 5 or below the pitch is 0.025 + 0.695 = 0.72. At 15 or above it is
            // 0.695, with a linear blend in between. The 0.1 to 3 clamp does not engage with these
            // constants.
            float pitchVal = (1 - Mathf.Clamp01((velocity.magnitude-5)*0.1f)) * minPitch;
            pitchVal += (1-minPitch)-0.28f;
            pitchVal = Mathf.Clamp(pitchVal, 0.1f, 3);
            source.pitch = pitchVal;

            source.volume *= engineVolumeCoeff;
        }

        var vel = vehiclePhysics.Speed;
        // The out-of-track loop runs while any wheel is on grass and speed is at least 1, and
        // stops otherwise. The isPlaying checks stop it from restarting every frame.
        if(slippingOverGrass && vel >= 1f && outOfTrackSource.isPlaying == false) {
            SoundsManager.Instance.PlaySource(outOfTrackSource);
        }
        if(slippingOverGrass == false || vel < 1f) {
            if(outOfTrackSource.isPlaying) {
                outOfTrackSource.Stop();
            }
        }
        
        // The start one-shot fires together with the loop only while the loop is idle, so it plays
        // once per nitro activation. Only the loop is stopped when nitro ends or speed drops below
        // 1.
        if(vehiclePhysics.EngineNitroPower > 0f && vel >= 1f && nitroLoopSource.isPlaying == false) {
            SoundsManager.Instance.PlaySource(nitroStartSource);
            SoundsManager.Instance.PlaySource(nitroLoopSource);
        }
        if(vehiclePhysics.EngineNitroPower <= 0f || vel < 1f) {
            if(nitroLoopSource.isPlaying) {
                nitroLoopSource.Stop();
            }
        }
        
    }

	/// <summary>
	/// Numbers four wheel slots, two engine slots and a trailing count.
	/// </summary>
	public enum Sounds : int { 
        FR_LEFT = 0,
		FR_RIGHT,
		RR_LEFT,
        RR_RIGHT,
		ENGINE_1,
		ENGINE_2,
		NUM_SOUNDS
	}
	
	/// <summary>
	/// One engine sound layer: its RPM window with fade-in and fade-out ranges, the RPM at which
	/// the clip plays at pitch 1 before the 0.18 offset, its throttle mode, its source, and
	/// tmpVolume, which holds the first-pass gain between the two loops in Update.
	/// </summary>
	public class EngineSoundData {
        public float minRPM;
        public float maxRPM;
        public float sampleRPM;
        public float fullGainMinRPM;
        public float fullGainMaxRPM;
        /// <summary>
        /// The constructor always overwrites this default.
        /// </summary>
        public PowerType power = EngineSoundData.PowerType.ON;
        public AudioSource audioSource;
        public float tmpVolume;

        public EngineSoundData(float _minRPM, float _maxRPM, float _sampleRPM, float _fullGainMinRPM, float _fullGainMaxRPM, PowerType _power) {
            this.minRPM = _minRPM;
            this.maxRPM = _maxRPM;
            this.sampleRPM = _sampleRPM;
            this.fullGainMinRPM = _fullGainMinRPM;
            this.fullGainMaxRPM = _fullGainMaxRPM;
            this.power = _power;
            this.audioSource = null;
            this.tmpVolume = 0;
        }

        /// <summary>
        /// ON scales gain by throttle, OFF by 1 minus throttle, and BOTH uses the throttle and
        /// nitro formula in Update.
        /// </summary>
        public enum PowerType {
			ON,
			OFF,
			BOTH,
		}
	}
}
