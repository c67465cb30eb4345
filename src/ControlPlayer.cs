using UnityEngine;

/// <summary>
/// 假PVP对手的影子：自己奔跑，到达死亡距离时死亡
/// </summary>
public class ControlPlayer : ControlPlayerBase
{
    private float actionTimer = 2;

    public override void Init(GameObject model, GameObject modelMesh)
    {
        base.Init(model, modelMesh);
        controller.SetInputEnable(false);
        controller.SetSpeedFactor(GameAttribute.speedRate);
        controller.SetEnable(true);
    }

    /// <summary>
    /// Every 1 to 3 s the shadow turns or jumps at random. With DieDistance above 0 it dies once
    /// it gets that far.
    /// </summary>
    void Update()
    {
        if (isDie) return;

        if (DieDistance > 0 && transform.position.z >= DieDistance)
        {
            Die();
            return;
        }

        actionTimer -= Time.deltaTime;
        if (actionTimer <= 0)
        {
            actionTimer = Random.Range(1f, 3f);
            switch (Random.Range(0, 3))
            {
                case 0: controller.TurnLeft(); break;
                case 1: controller.TurnRight(); break;
                default: controller.Jump(); break;
            }
        }
    }

    public override void Die()
    {
        isDie = true;
        controller.PlayDie();
        controller.SetEnable(false);
        ViewPVPMatch.pvpAI.P2Die();
    }
}
