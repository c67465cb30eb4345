/*
 * Drives a lane-based runner hero: each frame Update reads swipes, taps and keys, turns them into
 * lane changes, jumps, rolls or a shot, then moves the CharacterController forward with gravity
 * and times out rolls. Birth must run first, since it caches the transform and controller, and
 * SetAnimator must supply the Animator before any move plays an animation; nothing happens until
 * SetEnable(true). Speed changes share one DOTween tweener on runSpeed, and each new change kills
 * the running one first. In real PVP mode, moves made while input is enabled are also sent through
 * TallaRenMgr.
 */
using System;

using UnityEngine;

using DG.Tweening;

public class HeroController : MonoBehaviour
{
    /// <summary>
    /// Order matters: Left, Middle and Right are 0, 1 and 2, used as indexes into
    /// GameAttribute.lanePos and stepped with plus or minus one by TurnLeft and TurnRight.
    /// </summary>
    public enum Lane
    {
        Left,
        Middle,
        Right
    }

    /// <summary>
    /// When false, Update skips touch and key reading but still runs Run and CheckRoll, and moves
    /// made then are not sent to the PVP peer.
    /// </summary>
    private bool isInputEnable = true;

    private bool isEnable = false;

    /// <summary>
    /// Target that SetDefaultSpeed tweens back to; ForceDown sets it to 0 and PVP mode raises it
    /// with distance.
    /// </summary>
    private int defaultSpeed = 15;

    private Transform self;

    private CharacterController characterController;

    private Animator animator;

    private Vector3 currentPos;

    private bool activeInput = false;

    public int RunSpeed { get { return runSpeed; } }

    public bool isRoll = false;
    public bool isFly = false;
    public bool isGrounded { get { return characterController.isGrounded; } }
    
    private int curSpeed;
    /// <summary>
    /// Speed actually applied each frame in Run; curSpeed is the value SpeedBack returns to.
    /// </summary>
    private int runSpeed;

    private float rollTime = 0.9f;
    private bool canDoubleJump;
    /// <summary>
    /// Counts jumps since the last landing; Run clears it when the hero touches ground after
    /// flying.
    /// </summary>
    private byte jumpCount;

    private float gravity = 30;
    private float jumpValue = 10;

    private Vector3 moveDir;

    private Lane curLane;
    public Lane CurLane { get { return curLane; } }

    private Lane preLane;

    public bool IsReverse { get; set; }

    private Action callBack;

    // 控制结果
    CollisionFlags flags;

    public void Reset()
    {
        runSpeed = 0;
        curSpeed = defaultSpeed = 15;
        // Birth also zeroes runSpeed and sets the speeds, so those assignments here are repeated.
        Birth(GameAttribute.defaultBirthPos, GameAttribute.defaultLane);
    }

    // 初始化一堆数值
    public void Birth(Vector3 birthPos, Lane lane)
    {
        // Caches the transform and controller that every other method uses, so no other method
        // works before this runs.
        self = transform;
        characterController = self.GetComponent<CharacterController>();
        self.position = birthPos;
        curLane = preLane = lane;

        runSpeed = 0;
        curSpeed = defaultSpeed = 15;
    }

    public void SetAnimator(Animator ani)
    {
        animator = ani;
    }

    // 死亡
    public void PlayDie()
    {
        animator.Play("die");

        // Over 0.3 seconds the hero slides 3 units back along world Z and drops to height 0;
        // CheckBehind runs on each update of the height tween.
        self.DOMoveZ(-3, 0.3f).SetRelative();
        self.DOMoveY(0, 0.3f).OnUpdate(CheckBehind);
    }

    private float curRollTime;

    private void CheckBehind()
    {
        // The ray starts 1 up and 1 behind the hero and reaches 50 units along its local back
        // direction.
        Vector3 backDir = self.TransformDirection(Vector3.back);
        RaycastHit hit;
        if (Physics.Raycast(self.position + new Vector3(0, 1, -1), backDir, out hit, 50f))
        {
            // A Unit can sit on the hit collider's parent or on the collider itself; the parent is
            // checked first and whichever holds it is deactivated.
            if (hit.transform.parent != null && hit.transform.parent.GetComponent<Unit>()) 
            {
                hit.transform.parent.gameObject.SetActive(false);

                if (hit.transform.parent.name.Equals("box"))
                {
                    ViewMsg.Open("撞到地板了 Unit", "提示");
                }
            }
            else if (hit.transform.GetComponent<Unit>()) 
            {
                hit.transform.gameObject.SetActive(false);
                if (hit.transform.name.Equals("box"))
                {
                    ViewMsg.Open("撞到地板了 Unit", "提示");
                }
            }
        }
    }

    // 播放动画
    public void PlayAnimation(string name)
    {
        animator.Play(name);
    }

    public void SetEnable(bool value)
    {
        Debug.LogError(value);
        isEnable = value;
    }
    
    //用户是否有权限进行操作
    public void SetInputEnable(bool value)
    {
        isInputEnable = value;
    }

	/// <summary>
	/// Input is handled before Run so a jump or lane change from this frame is already in moveDir
	/// when the controller moves.
	/// </summary>
	void Update () {
        if (isEnable)
        {
            if (isInputEnable)
            {
                TouchInput();

                KeyInput();
            }

            Run();

            CheckRoll();
        }
	}

    private void KeyInput() {

        // The else-if chain handles at most one key per frame, and each key is recorded with the
        // hero's current Z before the move.
        if (Input.GetKeyDown(KeyCode.A))
        {
            ControlRecorder.Record(self.position.z, "A");
            TurnLeft();
        }
        else if (Input.GetKeyDown(KeyCode.D))
        {
            ControlRecorder.Record(self.position.z, "D");
            TurnRight();
        }
        else if (Input.GetKeyDown(KeyCode.W))
        {
            ControlRecorder.Record(self.position.z, "W");
            Jump();
        }
        else if (Input.GetKeyDown(KeyCode.S))
        {
            ControlRecorder.Record(self.position.z, "S");
            Roll();
        }
    }

    private void TouchInput()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // The press position is kept both as the swipe origin and for the tap distance test on
            // release.
            currentPos = Input.mousePosition;
            activeInput = true;
        }

        if (Input.GetMouseButton(0))
        {
            // After a swipe fires, activeInput is false, so one drag gives one move until the
            // button is pressed again.
            if (!activeInput) return;

            Vector3 touchVector = Input.mousePosition - currentPos;
             float magnitude = Vector3.Magnitude(touchVector);
            // Drags of 20 pixels or less are ignored, so a tap never counts as a swipe.
            if (magnitude > 20)
            {
                //android和ios获取角度不一样
                //ios0度是x轴正半轴，且360<ios角度<180；android0度是y轴正半轴，0<android角度<180
                //变换成和ios一样，方便以后比较
                float sign = Mathf.Sign(touchVector.x);
                // Turns the swipe into a clockwise angle from up, 0 to 360: up (0,1) gives 0,
                // right (1,0) gives 180-90=90, down gives 180, left (-1,0) gives 180+90=270.
                float angle = 180 - (180 - Vector3.Angle(touchVector, Vector3.up)) * sign;
                
                // The four 90-degree sectors map to up, right, down and left; IsReverse swaps up
                // with down and left with right.
                if (angle > 315 || angle < 45)
                {
                    if (IsReverse)
                    {
                        Roll();
                    }else
                    {
                        Jump();
                    }

                    activeInput = false;
                }
                else if(angle > 45 && angle < 135)
                {
                    if (IsReverse)
                    {
                        TurnLeft();
                    }else
                    {
                        TurnRight();
                    }

                    activeInput = false;
                }
                else if(angle > 135 && angle < 225)
                {
                    if (IsReverse)
                    {
                        Jump();
                    }else
                    {
                        Roll();
                    }

                    activeInput = false;
                }
                else if(angle > 225 && angle < 315)
                {
                    if (IsReverse)
                    {
                        TurnRight();
                    }else
                    {
                        TurnLeft();
                    }

                    activeInput = false;
                }
                else
                {
                    // Angles exactly 45, 135, 225 or 315 land here; activeInput stays true, so the
                    // next frame tests the drag again.
                    Debug.LogWarning("pos err");
                }
            }
        }

        if (Input.GetMouseButtonUp(0)) {
            activeInput = false;

            //技能接收触摸事件，让其他界面不接收
            Vector3 releasePos = Input.mousePosition;
            // A tap counts only if it is released more than 100 pixels inside every screen edge
            // and has moved under 10 pixels from where it was pressed.
            if (releasePos.x > 100 && releasePos.x < Screen.width - 100 &&
                releasePos.y > 100 && releasePos.y < Screen.height - 100 &&
                Vector3.Distance(currentPos, Input.mousePosition) < 10)
            {
                ControlRecorder.Record(self.position.z, "T");
                HeroAgent.curHero.ActiveShoot();
            }
        }
    }

    private void Run()
    {
        // Z is cleared each frame so forward speed does not add up, while Y keeps building from
        // jumps and gravity.
        moveDir.z = 0;
        moveDir += self.TransformDirection(Vector3.forward * runSpeed * speedFactor);

        //PVP增加难度
        if (GameAttribute.gameType == GameAttribute.GameType.PVP)
        {
            // Speed rises by 1 for every 500 units the first player has covered, e.g. Z 2600 gives
            // 5, so speed 20; past 25 steps (Z 13000) it stops changing. This runs every frame, so
            // in PVP it overwrites any speed tween.
            int temp = (int)(ViewPVPMatch.pvpAI.p1_posZ/500);
            if (temp + 5 <= 30)
            {
                defaultSpeed = 15 + temp;
                runSpeed = defaultSpeed;
            }
        }
        //下降
        if (!characterController.isGrounded)
        {
            // At gravity 30 and jump speed 10, a jump peaks after 1/3 second about 1.67 units up.
            moveDir.y -= gravity * Time.deltaTime;
        }
        //有时候会掉下去，估计是物体碰边缘算出来Y值负数 

        if (self.position.y < 0)
        {
            Debug.LogWarning("under plane:" );
            // Lifts the hero back to 0.15 whenever it has sunk below height 0.
            self.position = new Vector3(self.position.x, 0.15f, self.position.z);
        }

        flags = characterController.Move(moveDir * Time.deltaTime);

        // Landing after a jump resets the run animation, the jump counter and vertical speed.
        if (isFly && characterController.isGrounded)
        {
            isFly = false;

            animator.Play("run");
            jumpCount = 0;
            moveDir.y = 0;

            SoundManage.PlaySound("hero_down");
        }
    }

    void OnControllerColliderHit(ControllerColliderHit hit) {

    }

    public void Jump()
    {
        // The air jump needs SetCanDoubleJump first and uses it up, so each call allows one extra
        // jump; the callback runs only here.
        if (canDoubleJump && isFly && jumpCount < 2)
        {
            canDoubleJump = false;
            moveDir.y = 0;
            moveDir.y += jumpValue;
            animator.Play("jump");
            SoundManage.PlaySound("hero_jump");
            jumpCount++;
            if (callBack != null)
            {
                callBack();
            }
        }

        // A ground jump also ends any roll, so the collider is full height in the air.
        if (characterController.isGrounded)
        {
            moveDir.y = 0;
            moveDir.y += jumpValue;
            jumpCount++;

            RollCancel();

            isFly = true;

            animator.Play("jump");
            SoundManage.PlaySound("hero_jump");
        }

         // The operation is sent even if neither jump branch ran.
         if (ViewPVPMatch.pvpMode == PVPMode.RealPVP && isInputEnable)
        {
            TallaRenMgr.instance.SendOperation(Operation.Jump);
        }
    }

    private void RollCancel()
    {
        isRoll = false;
        curRollTime = 0f;
        // Full-height shape: height 1 centered at 0.5 keeps the collider bottom at the hero's
        // feet.
        characterController.center = new Vector3(0, .5f, 0);
        characterController.height = 1f;
    }

    private void CheckRoll() {
        if (isRoll)
        {
            curRollTime += Time.deltaTime;
            // A roll ends after 0.9 seconds; Roll does not reset curRollTime, so rolling again
            // mid-roll does not extend it.
            if (curRollTime > rollTime)
            {
                RollCancel();
            }
        }
    }

    public void Roll()
    {
        // Halves the collider to height 0.5, centered at 0.25, so the bottom stays on the ground
        // while the top drops under obstacles.
        characterController.height = .5f;
        characterController.center = new Vector3(0, .25f, 0);
        animator.Play("roll");

        isRoll = true;

        if (ViewPVPMatch.pvpMode == PVPMode.RealPVP && isInputEnable)
        {
            TallaRenMgr.instance.SendOperation(Operation.Roll);
        }
    }

    public void TurnLeft()
    {
        if (curLane == Lane.Left)
        { 
            return;
        }

        // A lane change stops an ongoing rebound so the two X tweens do not fight.
        if (impactTweener != null && impactTweener.IsPlaying())
        {
            impactTweener.Kill();
        }

        RollCancel();

        // The old lane is kept so Impact can send the hero back to it.
        preLane = curLane;
        curLane = curLane - 1;
        self.DOMoveX(GameAttribute.lanePos[(int)curLane], 0.3f);

        animator.Play("left");
        SoundManage.PlaySound("hero_slide");

        if (ViewPVPMatch.pvpMode == PVPMode.RealPVP && isInputEnable)
        {
            TallaRenMgr.instance.SendOperation(Operation.TurnLeft);
        }
    }

    public void TurnRight()
    {
        if (curLane == Lane.Right)
        {
            return;
        }

        if (impactTweener != null && impactTweener.IsPlaying())
        {
            impactTweener.Kill();
        }

        RollCancel();

        preLane = curLane;
        curLane = curLane + 1;
        self.DOMoveX(GameAttribute.lanePos[(int)curLane], 0.3f);

        animator.Play("right");
        SoundManage.PlaySound("hero_slide");

        if (ViewPVPMatch.pvpMode == PVPMode.RealPVP && isInputEnable)
        {
            TallaRenMgr.instance.SendOperation(Operation.TurnRight);
        }
    }

    private Tweener impactTweener;

    public void Impact(float offest)
    {
        // A rebound in progress ignores further impacts.
        if (impactTweener != null && impactTweener.IsPlaying())
            return;

        // Swaps current and previous lane, so the hero returns to the lane it came from and a
        // second impact would send it back again.
        Lane t = curLane;
        curLane = preLane;
        preLane = t;
        impactTweener = self.DOMoveX(GameAttribute.lanePos[(int)curLane], 0.3f);

        // A positive offset plays the left rebound, zero or negative the right one.
        if (offest > 0)
        {
            animator.Play("leftRebound");
            if (ViewPVPMatch.pvpMode == PVPMode.RealPVP && isInputEnable)
            {
                TallaRenMgr.instance.SendOperation(Operation.LeftImpect);
            }
        }
        else
        {
            animator.Play("rightRebound");
            if (ViewPVPMatch.pvpMode == PVPMode.RealPVP && isInputEnable)
            {
                TallaRenMgr.instance.SendOperation(Operation.RightImpect);
            }
        }
    }

    public void SetCanDoubleJump()
    {
        canDoubleJump = true; 
    }

    public void SetCallBack(Action func)
    {
        callBack = func;
    }

    private Tweener tweenSpeed;

    public void SetSpeed(int value)
    {
        if (tweenSpeed != null && tweenSpeed.IsPlaying())
        {
            tweenSpeed.Kill();
        }
        // Sets speed at once without changing curSpeed, so SpeedBack still returns to the earlier
        // value.
        runSpeed = value;
    }

    public void ForceDown()
    {
        if (tweenSpeed != null && tweenSpeed.IsPlaying())
        {
            tweenSpeed.Kill();
        }

        // Brings speed to 0 over 5 seconds; with defaultSpeed 0, later SetDefaultSpeed calls also
        // aim at 0.
        tweenSpeed = DOTween.To(
            () => runSpeed,
            (x) => {
                runSpeed = x;
            },
            0, 5f
        );

        defaultSpeed = 0;
    }

    public void SetSpeedFade(int value, float dua)
    {
        if (tweenSpeed != null && tweenSpeed.IsPlaying())
        {
            tweenSpeed.Kill();
        }

        // Tweens runSpeed as an int, so it moves in whole steps; curSpeed is set at once to the
        // target for SpeedBack.
        tweenSpeed = DOTween.To(
            () => runSpeed,
            (x) => {
                runSpeed = x;
            },
            value, dua
        );
        curSpeed = value;
    }

    public void SetSlowDown() {
        // Integer division, e.g. 20 becomes 6, then SetDefaultSpeed tweens back up to defaultSpeed
        // over 1 second.
        runSpeed = runSpeed / 3;
        SetDefaultSpeed();

        if (ViewPVPMatch.pvpMode == PVPMode.RealPVP && isInputEnable)
        {
            TallaRenMgr.instance.SendOperation(Operation.SlowDown);
        }
    }

    public void LightingHit()
    {
        runSpeed = 0;
        SetDefaultSpeed();
    }

    public void SetDefaultSpeed()
    {
        if (tweenSpeed != null && tweenSpeed.IsPlaying())
        {
            tweenSpeed.Kill();
        }

        tweenSpeed = DOTween.To(
            () => runSpeed,
            (x) => {
                runSpeed = x;
            },
            defaultSpeed, 1f
        );

        curSpeed = defaultSpeed;
    }

    public void SpeedAdd()
    {
        if (tweenSpeed != null && tweenSpeed.IsPlaying())
        {
            tweenSpeed.Kill();
        }
        runSpeed += 1;
        // Each call adds 1 up to a cap of 25 and makes that the speed SpeedBack returns to.
        runSpeed = Mathf.Min(25, runSpeed);
        curSpeed = runSpeed;
    }

    public void SpeedBack()
    {
        if (tweenSpeed != null && tweenSpeed.IsPlaying())
        {
            tweenSpeed.Kill();
        }

        tweenSpeed = DOTween.To(
            () => runSpeed,
            (x) => {
                runSpeed = x;
            },
            curSpeed, 1f
        );
    }

    /// <summary>
    /// Multiplies only the forward movement in Run, leaving runSpeed and the speed tweens
    /// unchanged.
    /// </summary>
    private float speedFactor = 1f;

    public float SpeedFactor { get { return speedFactor; } }

    //厨师长技能减速因子
    public void SetSpeedFactor(float value)
    {
        speedFactor = value;
    }

    public void ActiviteSkill()
    {
        GameObject go = Resources.Load<GameObject>("Effect/Game_activiteSkill");
        GameObject clone = GameObject.Instantiate(go);
        clone.transform.position = transform.position + new Vector3(0, 0.6f, 0);
        // Parenting the effect to the hero makes it follow the run.
        clone.transform.SetParent(transform);
    }
}
