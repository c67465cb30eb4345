using UnityEngine;

/// <summary>
/// PVP技能道具. The hero picks it up on contact (Hero.OnTriggerEnter -> ViewGame.GetSkillProp).
/// </summary>
public class SkillProp : Unit {

    void Update()
    {
        // Skills exist only in versus runs; classic runs share the same fragments, so there the
        // pick-up goes straight back to the pool.
        if (GameAttribute.gameType != GameAttribute.GameType.PVP)
        {
            Destroy();
        }
    }
}
