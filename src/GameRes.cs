using UnityEngine;

/// <summary>
/// 图片资源. Sprites are named after their number, which ViewPVPMatch and ViewGame read back.
/// </summary>
public class GameRes
{
    public static Sprite GetIcon(int id)
    {
        return Resources.Load<Sprite>("Icon/" + id);
    }

    //英雄头像 1000+i
    public static Sprite GetHeroHead(int i)
    {
        return Resources.Load<Sprite>("HeroHead/" + (1000 + i));
    }

    //技能图标 20000+n
    public static Sprite GetRandomSkillIcon(int n)
    {
        return Resources.Load<Sprite>("SkillIcon/" + (20000 + n));
    }
}
