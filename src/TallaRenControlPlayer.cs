/*
 * Player moved by remote commands instead of local input. Init keeps the base controller running
 * with input off. GetOperationMsg turns a JSON "operation" number into a movement, a controller
 * enable or disable, StartEvolve or Degenerate.
 */
using UnityEngine;

public class TallaRenControlPlayer : ControlPlayerBase
{

    public override void Init(GameObject model,GameObject modelMesh)
    {
        base.Init(model,modelMesh);
        // The controller runs but ignores local input, so only GetOperationMsg drives it.
        if (controller)
        {
            controller.SetEnable(true);
            controller.SetInputEnable(false);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    //接收服务器发过来的指令
    public void GetOperationMsg(string msg)
    {
		LitJson.JsonData jo = LitJson.JsonMapper.ToObject(msg);
        // ToString then int.Parse accepts a number or a numeric string; a missing key or
        // non-numeric text throws, with nothing here to catch it. Codes not listed fall to default
        // and are ignored.
        int operation = int.Parse(jo["operation"].ToString());
        switch (operation)
        {
            case (int)Operation.Jump:
                controller.Jump();
                break;
            case (int)Operation.Roll:
                controller.Roll();
                break;
            case (int)Operation.TurnLeft:
                controller.TurnLeft();
                break;
            case (int)Operation.TurnRight:
                controller.TurnRight();
                break;
            case (int)Operation.SlowDown:
                controller.SetSlowDown();
                break;
            case (int)Operation.LeftImpect:
                controller.Impact(1);
                break;
            case (int)Operation.RightImpect:
                controller.Impact(-1);
                break;
            case 7:
                controller.SetEnable(true);
                break;
            case 8:
                controller.SetEnable(false);
                break;
            case 9:
                StartEvolve();
                break;
            case 10:
			Degenerate();
			break;
            default:
                break;
        }
    }

    public override void Die()
    {
        // Death plays first, then the controller is disabled and isDie set.
        controller.PlayDie();

        controller.SetEnable(false);

        isDie = true;

        Debug.LogError("Player is dead...");
    }
}
