/*
 * Runs the data initialisers one per frame in a coroutine, moving the load bar after each, then
 * selects normal-level data and calls done a frame later.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 登录加载：依次初始化数据并推进加载条。平台注册/登录由 TallaRenMgr 启动时自行进行。
/// </summary>
public class LoginController
{
    static LoginController instance;
    public static LoginController Instance
    {
        get
        {
            if (instance == null)
                instance = new LoginController();
            return instance;
        }
    }

    public void Enter(Action done)
    {
        CoroutineRunner.StartCoroutineRunner(Load(done));
    }

    IEnumerator Load(Action done)
    {
        // DataShop 要先于 DataJuneSign（签到物品取自商品）
        Action[] inits = { DataHero.Init, DataLevel.InitData, DataPowerUp.Init, DataShop.Init,
            DataJuneDay.Init, DataJuneSign.Init, DataSign.Init, DataTask.Init };
        for (int i = 0; i < inits.Length; i++)
        {
            // Yielding before each init lets the bar redraw between steps.
            yield return null;
            inits[i]();
            // With eight inits, step i fills (i + 1) / 8, so 0.125 after the first.
            ViewLoad.UpdateBar((i + 1f) / inits.Length);
        }
        DataLevel.SetCurrentData(DataLevelNormal.Instance);
        yield return null;
        done();
    }
}
