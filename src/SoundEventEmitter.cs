using UnityEngine;

/// <summary>
/// Plays a looping 3D event at the object's position while enabled, lifted by the object's
/// SoundEvent3D offset. randomLoopLimit (milliseconds, at most the event length) starts the loop
/// at a random point so that copies of one loop do not sound in step.
/// </summary>
public class SoundEventEmitter : MonoBehaviour
{
    public string eventPath;
    public int randomLoopLimit;

    private SoundManager.SoundEvent soundEvent;
    private SoundEvent3D soundEvent3D;

    private void OnEnable()
    {
        if (soundEvent == null)
        {
            soundEvent3D = GetComponent<SoundEvent3D>();
            soundEvent = new SoundManager.SoundEvent("all", eventPath, SoundManager.SoundEvent.TYPE.ENTITY, 1f);
        }
        SoundManager.Set3DAttributes(soundEvent, transform.position, OffsetY());
        SoundManager.StartEvent(soundEvent, SoundManager.SoundEvent.MODE.FADE);
        if (randomLoopLimit > 0)
            soundEvent.fmodEvent.setTimelinePosition(Random.Range(0, randomLoopLimit));
    }

    private void Update()
    {
        SoundManager.Set3DAttributes(soundEvent, transform.position, OffsetY());
    }

    private void OnDisable()
    {
        if (soundEvent != null)
            SoundManager.StopEvent(soundEvent, SoundManager.SoundEvent.MODE.FADE);
    }

    private float OffsetY()
    {
        return soundEvent3D != null ? soundEvent3D.soundOffsetY : 0f;
    }
}
