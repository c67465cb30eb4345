/*
 * Third-person follow camera reached through a static Instance. Start caches the child "Cam_Speed"
 * and calls Stop, which leaves the camera idle at the origin. SetGameLens then targets
 * HeroAgent.tran, snaps to a wide start pose and tweens back to the defaults, while LateUpdate
 * follows the target each frame. SetDistance retargets the distance tween, and Shake jitters
 * Camera.main's local position.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;

public class GameCamera : MonoBehaviour
{
    private static GameCamera instance;
    public static GameCamera Instance
    {
        get
        {
            return instance;
        }
    }

    private bool isEnable;
    public Transform target;

    private Vector3 posCamera;
    private Vector3 angleCam;

    public float defaultAngle = 15;
    public float defaultDistance = -4;
    public float defaultHeight = 2.5f;
    public float angle = 15;
    public float distance = -4;
    public float height = 2.5f;
    private Transform self;

    private Camera mainCamera;
    private Tweener camShakeTweener;
    private Tweener camMoveTweener;
    private Sequence camMoveSequence;

    private static GameObject speedLine;

    void Start()
    {
        // Instance stays null until this Start runs.
        instance = this;
        self = this.transform;
        mainCamera = Camera.main;

        speedLine = self.Find("Cam_Speed").gameObject;

        Stop();
    }

    void LateUpdate()
    {
        if (isEnable)
        {
            //Camera position
            if (target.position.x != 0)
            {
                // Camera x follows 80% of target x: a target at x = 2 puts the camera at 1.6. The
                // zero branch gives the same result.
                posCamera.x = target.position.x * 0.8f;
            }
            else
            {
                posCamera.x = 0;
            }
            // Above y = 2 the camera eases toward target y plus height; lower than that it eases
            // to a fixed height. The factor 2*deltaTime closes about 3% of the gap per frame at 60
            // fps.
            if (target.position.y > 2)
            {
                posCamera.y = Mathf.Lerp(posCamera.y, target.position.y + height, 2 * Time.deltaTime);
            }
            else
            {
                posCamera.y = Mathf.Lerp(posCamera.y, height, 2 * Time.deltaTime);
            }

            // z has no easing. A negative distance keeps the camera behind the target, 4 units by
            // default.
            posCamera.z = target.position.z + distance;
            self.position = posCamera;

            //Camera angle
            angleCam.x = Mathf.Lerp(angleCam.x, angle, 1 * Time.deltaTime);
            angleCam.y = 0;
            angleCam.z = 0;
            self.eulerAngles = angleCam;


        }
    }

    public void SetDistance(float addValue, float dura)
    {
        // The target is relative to defaultDistance: an addValue of -2 gives -6.
        float value = defaultDistance + addValue;
        if (camMoveTweener != null && camMoveTweener.IsPlaying())
        {
            // Kill(true) completes before killing, so a running SetGameLens sequence jumps to its
            // default values first.
            camMoveTweener.Kill(true);
        }
        if (camMoveSequence != null && camMoveSequence.IsPlaying())
        {
            camMoveSequence.Kill(true);
        }
        camMoveTweener = DOTween.To(() => distance, x => distance = x, value, dura);
    }


    public void SetGameLens()
    {
        target = HeroAgent.tran;
        //Camera position
        distance = -6;
        angle = 30;
        height = 5;

        posCamera.x = 0;
        posCamera.y = target.position.y + height;
        posCamera.z = target.position.z + distance;
        self.position = posCamera;

        //Camera angle
        angleCam = new Vector3(angle, 0, 0);
        self.eulerAngles = angleCam;

        // This Kill does not complete, so the new sequence starts from -6, 30 and 5 set above.
        if (camMoveSequence != null && camMoveSequence.IsPlaying())
        {
            camMoveSequence.Kill();
        }
        // The three joined tweens run together for one second, easing back to the default
        // distance, angle and height.
        camMoveSequence = DOTween.Sequence()
               .Join(DOTween.To(() => distance, x => distance = x, defaultDistance, 1))
               .Join(DOTween.To(() => angle, x => angle = x, defaultAngle, 1))
               .Join(DOTween.To(() => height, x => height = x, defaultHeight, 1));
        isEnable = true;


    }

    public void Stop()
    {
        isEnable = false;
        self.position = new Vector3(0, 0, 0);
        self.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
    }

    public void Shake()
    {
        if (camShakeTweener != null)
        {
            camShakeTweener.Kill();
        }
        // Resetting first keeps the offset of a killed shake from adding up.
        mainCamera.transform.localPosition = Vector3.zero;
        camShakeTweener = mainCamera.DOShakePosition(0.1f, 0.1f, 30, 0);
    }

    public void Shake(float dura, float sten)
    {
        if (camShakeTweener != null)
        {
            camShakeTweener.Kill();
        }
        mainCamera.transform.localPosition = Vector3.zero;
        camShakeTweener = mainCamera.DOShakePosition(dura, sten, 30, 0);

        if (SoundManage.isVibrateEnable())
        {
            AndroidInterface.Instance.Vibrate(300);
        }

    }

    public void ShowSpeedLine(bool value)
    {
        speedLine.SetActive(value);
    }
}
