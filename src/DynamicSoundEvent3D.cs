/*
 * A subclass of SoundEvent3D that adds no members, so it behaves exactly like its base.
 */
using UnityEngine;

public class DynamicSoundEvent3D : SoundEvent3D {}
