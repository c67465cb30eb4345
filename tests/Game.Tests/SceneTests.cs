/*
 * Tests in-run scene behaviour frame by frame: the control recorder and its file, the autopilot,
 * swipe handling and lane limits, the camera rig, pooled obstacles and environment units, rockets
 * and frame animations. Most tests run inside InRun, which enters the first level from the map
 * with one extra stamina and runs the body. InRun then quits through the pause dialog if still in
 * game and sets stamina back to its starting value. Time advances either by single EngineLoop
 * frames, as in RunTo and Swipe, or by Wait, and private engine and recorder state is reached by
 * reflection. Power-up stock, level id, files and created objects are restored in finally blocks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;
using Lane = HeroController.Lane;

public class SceneTests : GameTest
{
    /// <summary>
    /// Matches non-public static members. It is used for the recorder's fields and for Input's
    /// Press and Release.
    /// </summary>
    const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Static;
    /// <summary>
    /// The file the recorder saves and reads for level 0. Tests delete it when done.
    /// </summary>
    static string RecFile => Path.Combine(Application.dataPath, "Resources/ControlData/ControlData_Level00.txt");
    static HeroController Ctl => HeroAgent.GetCurController();
    static Vector3 HeroPos => HeroAgent.heroPos;

    /// <summary>Plays level 1 from the map, then quits home and gives the stamina back.</summary>
    static void InRun(Action body)
    {
        int phy = Player.Phy;
        // The extra stamina lets the level start even when the player has none. The finally block
        // sets stamina back to exactly phy, undoing both this and the entry cost.
        Player.ModifyPhy(1);
        try
        {
            Click("UI/ViewHome/bottom/btn_enter_pass", 1);
            Click("UI/ViewMap/list/level_0", 1);
            // The task background is clicked twice, first with a 2 s wait, to dismiss the dialog
            // and start running.
            Click("UI/ViewLevelTask/bg", 2);
            Click("UI/ViewLevelTask/bg", 0);
            Assert.True(GameAttribute.InGame);
            body();
        }
        finally
        {
            // The quit path is taken only if the body has not already left the game.
            if (GameAttribute.InGame)
            {
                Click("UI/ViewGame/top_left/btn_pause");
                Click("UI/ViewGame/dialogs/pause_dialog/btn_quit", 1);
            }
            Player.ModifyPhy(phy - Player.Phy);
        }
        // Reached only when the body returned normally, and checked after cleanup.
        Assert.True(AtHome() && !GameAttribute.InGame, Screen());
    }

    static void RunTo(float z)
    {
        // Steps single frames until the hero reaches z, stopping after 900 frames without
        // asserting. Callers check the outcome themselves.
        for (int i = 0; i < 900 && HeroPos.z < z; i++) EngineLoop.Frame();
    }

    // Other tests' key presses fill the recorder's buffer and fix its level key; start clean.
    static void ResetRecorder()
    {
        // Sets mode 0, index -1 and an empty level key. The data list is cleared through the
        // non-generic IList.
        Type t = typeof(ControlRecorder);
        t.GetField("mode", Hidden).SetValue(null, 0);
        t.GetField("index", Hidden).SetValue(null, -1);
        t.GetField("lvid", Hidden).SetValue(null, "");
        ((IList)t.GetField("data", Hidden).GetValue(null)).Clear();
    }

    // A swipe the console cannot type: press at the centre, move by (dx, dy), release.
    static void Swipe(float dx, float dy)
    {
        // (360, 640) is used as the screen centre, and positive dy moves up in Unity screen
        // coordinates. Press, move and release each get their own frame, so the input code sees
        // them in order.
        Vector3 at = new Vector3(360, 640, 0);
        typeof(Input).GetMethod("Press", Hidden).Invoke(null, new object[] { at });
        EngineLoop.Frame();
        typeof(Input).GetProperty("mousePosition").SetValue(null, at + new Vector3(dx, dy, 0));
        EngineLoop.Frame();
        typeof(Input).GetMethod("Release", Hidden).Invoke(null, null);
        EngineLoop.Frame();
    }

    /// <summary>
    /// Moves the stock by the difference: stock 3 with num 1 gives ModifyNum(id, -2).
    /// </summary>
    static void RestoreStock(int id, int num) => DataPowerUp.ModifyNum(id, num - DataPowerUp.GetPowerUp(id).num);

    [Fact]
    public void Recorder_RecordsKeysAndTap_SavesReadsBack_ReplaysInANewRun()
    {
        ResetRecorder();
        try
        {
            InRun(() =>
            {
                // A right key press at z 8 and a tap at z 20 are recorded, and SaveToFile writes
                // one "z,key" line for each.
                RunTo(8);
                Do("key D");
                RunTo(20);
                Do("tap");
                ControlRecorder.SaveToFile();
            });
            string[] lines = File.ReadAllLines(RecFile);
            Assert.Equal(2, lines.Length);
            Assert.EndsWith(",D", lines[0]);
            Assert.EndsWith(",T", lines[1]);
            // The turn is recorded at the first frame past z 8, so its z lies between 8 and 9.
            float turnZ = float.Parse(lines[0].Split(',')[0]);
            Assert.InRange(turnZ, 8, 9);

            InRun(() =>
            {
                // In the second run, replaying every frame before stepping moves the hero into the
                // right lane exactly when its z passes the recorded one. x 2 is the right lane.
                ControlRecorder.ReadFromFile();
                while (HeroPos.z < 25)
                {
                    ControlRecorder.Replay();
                    Assert.Equal(HeroPos.z < turnZ ? Lane.Middle : Lane.Right, Ctl.CurLane);
                    EngineLoop.Frame();
                }
                Assert.Equal(2f, HeroPos.x, 3);
            });
        }
        finally
        {
            File.Delete(RecFile);
            ResetRecorder();
        }
    }

    [Fact]
    public void Recorder_SkipsZAtOrBelowZero_ReadsCrlf_ReplaysOneInputPerFrame()
    {
        ResetRecorder();
        try
        {
            InRun(() =>
            {
                // A key pressed at z 0 turns the hero but is not saved, and neither is the z -1
                // record. The two inputs at z 5 are both kept, in order.
                Do("key A");
                Assert.Equal(0f, HeroPos.z, 1);
                Assert.Equal(Lane.Left, Ctl.CurLane);
                ControlRecorder.Record(-1, "W");
                ControlRecorder.Record(5, "D");
                ControlRecorder.Record(5, "A");
                ControlRecorder.SaveToFile();
                Assert.Equal(new[] { "5,D", "5,A" }, File.ReadAllLines(RecFile));

                // Rewrites the file with CRLF line endings to check that reading still yields the
                // same two inputs.
                File.WriteAllText(RecFile, "5,D\r\n5,A\r\n");
                ControlRecorder.ReadFromFile();
                RunTo(6);
                // Each Replay applies at most one due input: D moves Left to Middle, A moves back
                // to Left, and a third call has nothing left to apply.
                ControlRecorder.Replay();
                Assert.Equal(Lane.Middle, Ctl.CurLane);
                ControlRecorder.Replay();
                Assert.Equal(Lane.Left, Ctl.CurLane);
                ControlRecorder.Replay();
                Assert.Equal(Lane.Left, Ctl.CurLane);
            });
        }
        finally
        {
            File.Delete(RecFile);
            ResetRecorder();
        }
    }

    // One obstacle per reaction: jump (obs_103), turn (obs_100), roll (obs_102).
    [Theory, InlineData("obs_103"), InlineData("obs_100"), InlineData("obs_102")]
    public void Autopilot_GetsPastARecognisedObstacleUnhurt(string obstacle)
    {
        InRun(() =>
        {
            // Clearing pooled objects and fixing the seed leaves only the placed obstacle ahead,
            // so the autopilot's reaction repeats.
            ObjectPool.RecoveryAll();
            UnityEngine.Random.InitState(5);
            HeroAgent.curHero.gameObject.AddComponent<SimpleAI>();
            // The obstacle is placed 30 ahead in the middle lane. The hero runs 40 further and
            // must keep its HP.
            ObjectPool.GetObsObj(obstacle).transform.position = new Vector3(0, 0, HeroPos.z + 30);
            int hp = HeroAgent.curHero.hp;
            RunTo(HeroPos.z + 40);
            Assert.Equal(hp, HeroAgent.curHero.hp);
        });
    }

    [Fact]
    public void SceneUnits_EvolveKnocksAwayAndResets_CameraFollowsAndShakes_CarsRocketsAnimations()
    {
        // Mecha stock and level id are saved so the finally block can restore them. One mech
        // power-up is added for the evolve.
        int mecha = DataPowerUp.GetPowerUp(204).num, level = GameAttribute.CurLevelID;
        Animator role = GameObject.Find("Environment").transform.GetChild(0).Find("menu/role").GetComponent<Animator>();
        Transform rig = GameCamera.Instance.transform, cam = Camera.main.transform, target = null;
        GameObject crossing = null, frames = null;
        DataPowerUp.ModifyNum(204, 1);
        try
        {
            InRun(() =>
            {
                // The menu role idles while the run is on. After quitting it triggers walk, and
                // then perform 2.1 s later.
                Assert.Equal("idle", role.state);
                RunTo(20);
                Do("swipe right");
                Wait(0.5f);
                // After a right swipe at z 20, the camera rig follows to x 1.6 and stays 4 behind
                // the hero.
                Assert.Equal(1.6f, rig.position.x, 3);
                Assert.Equal(HeroPos.z - 4, rig.position.z, 3);
                Do("swipe left");
                RunTo(45);
                // The obstacle at (2, 1, 60) must be obs_104.
                Transform obs = Physics.OverlapSphere(new Vector3(2, 1, 60), 0.1f)[0].transform;
                Assert.Equal("obs_104", obs.name);
                Click("UI/ViewGame/left/powerUp_204", 0);
                float shake = 0, flewTo = 0;
                // Over 40 frames, the camera's distance from its rig measures the shake. The
                // obstacle's z while its collider is off measures how far it is knocked.
                for (int i = 0; i < 40; i++)
                {
                    EngineLoop.Frame();
                    shake = Mathf.Max(shake, Vector3.Distance(cam.position, rig.position));
                    if (!obs.GetComponent<BoxCollider>().enabled) flewTo = Mathf.Max(flewTo, obs.position.z);
                }
                Assert.True(shake > 0.01f, "the evolve's slam shakes the camera");
                // Afterwards the camera is back on its rig, and the obstacle is inactive, back at
                // (2, 0, 60) with its collider on.
                Assert.True(cam.localPosition == Vector3.zero);
                Assert.True(flewTo > 90, "knocked away: " + flewTo);
                Assert.False(obs.gameObject.activeSelf);
                Assert.True(obs.position == new Vector3(2, 0, 60) && obs.GetComponent<BoxCollider>().enabled);
            });
            Assert.Equal("walk", role.lastTrigger);
            Wait(2.1f);
            Assert.Equal("perform", role.lastTrigger);

            // A crossing floor at z 50 spawns no car while the level id is below 4. At id 4, a car
            // crosses the line from x 15 to -15.
            UnityEngine.Random.InitState(3);
            crossing = ObjectPool.GetEnvObj("floor_101");
            crossing.transform.position = new Vector3(0, 0, 50);
            RaycastHit car;
            Wait(0.2f);
            Assert.False(Physics.Linecast(new Vector3(15, 1, 50), new Vector3(-15, 1, 50)), "no cars before level 5");
            GameAttribute.CurLevelID = 4;
            Wait(0.2f);
            Assert.True(Physics.Linecast(new Vector3(15, 1, 50), new Vector3(-15, 1, 50), out car));
            float from = car.transform.position.x;
            Wait(4);
            // The car starts beyond |x| 11 and 4 s later stops at -12 on the opposite side, e.g.
            // from 12 to -12.
            Assert.True(Mathf.Abs(from) > 11 && car.transform.position.x == -12 * Mathf.Sign(from), from + " -> " + car.transform.position.x);
            ObjectPool.Recovery(car.transform.gameObject);

            target = new GameObject("rocket_target").transform;
            bool hit = false;
            // The hit callback fires between 1 s and 2.2 s. It leaves one child effect on the
            // target, gone by 3 s, and removes the rocket object itself.
            PVPController.Instance.RocketEffect(target, () => hit = true);
            Wait(1);
            Assert.False(hit);
            Wait(1.2f);
            Assert.True(hit && target.childCount == 1 && GameObject.Find("Game_rocket(Clone)") == null);
            Wait(0.8f);
            Assert.Equal(0, target.childCount);

            frames = new GameObject("frames");
            UnityEngine.UI.Image image = frames.AddComponent<UnityEngine.UI.Image>();
            frames.AddComponent<FrameAnimation>().sprites = new List<Sprite> { new Sprite { name = "a" }, new Sprite { name = "b" } };
            var shown = new List<string>();
            // Samples the image on frames 3, 6 and 9, which must show a, b, a.
            for (int i = 1; i <= 9; i++)
            {
                EngineLoop.Frame();
                if (i % 3 == 0) shown.Add(image.sprite.name);
            }
            Assert.Equal(new[] { "a", "b", "a" }, shown);
        }
        finally
        {
            GameAttribute.CurLevelID = level;
            RestoreStock(204, mecha);
            if (crossing != null) ObjectPool.Recovery(crossing);
            if (target != null) UnityEngine.Object.Destroy(target.gameObject);
            if (frames != null) UnityEngine.Object.Destroy(frames);
            // One more frame lets the Destroy calls take effect before the next test.
            EngineLoop.Frame();
        }
    }

    [Fact]
    public void HeroDie_BackwardRayHidesTheUnitBehind_EvenAtTheSceneRoot() => InRun(() =>
    {
        // A crate with a collider and a Unit but no parent is placed 2.5 behind and 1 above the
        // hero. It must be hidden within 0.4 s of the death.
        var crate = new GameObject("crate");
        crate.AddComponent<BoxCollider>();
        crate.AddComponent<Unit>();
        crate.transform.position = HeroPos + new Vector3(0, 1, -2.5f);
        Ctl.PlayDie();
        Wait(0.4f);
        Assert.False(crate.activeSelf);
        UnityEngine.Object.Destroy(crate);
    });

    [Fact]
    public void Swipes_AngleRanges_LaneBounds_ReversedUntilDizzinessEnds_RollUnderABar()
    {
        InRun(() =>
        {
            ObjectPool.RecoveryAll();
            HeroController c = Ctl;
            // Extra swipes past the outer lanes are ignored: two lefts end in Left, and three
            // rights end in Right at x 2.
            Do("swipe left", "swipe left");
            Assert.Equal(Lane.Left, c.CurLane);
            Do("swipe right", "swipe right", "swipe right");
            Wait(0.4f);
            Assert.Equal(Lane.Right, c.CurLane);
            Assert.Equal(2f, HeroPos.x, 3);
            Swipe(-100, 35); // mostly left, a little up: a turn, not a jump
            Assert.Equal(Lane.Middle, c.CurLane);
            Assert.False(c.isFly);
            Swipe(35, -100); // mostly down, a little right: a roll, not a turn
            Assert.True(c.isRoll);
            Assert.Equal(Lane.Middle, c.CurLane);
            // Jumping during a roll ends the roll.
            Do("swipe up");
            Assert.True(c.isFly && !c.isRoll);

            // While dizziness is on, directions are swapped: left moves right and up rolls. After
            // 3 s it ends and left works normally again.
            PVPController.Instance.DizzinessEffect(c, true);
            Do("swipe left");
            Assert.Equal(Lane.Right, c.CurLane);
            Do("swipe up");
            Assert.True(c.isRoll);
            Wait(3);
            Assert.False(c.IsReverse);
            Do("swipe left");
            Assert.Equal(Lane.Middle, c.CurLane);

            // The bar obstacle is 20 ahead and the down swipe comes 6 before it. Unchanged HP 3
            // past the bar shows the roll passes under it.
            float bar = HeroPos.z + 20;
            ObjectPool.GetObsObj("obs_102").transform.position = new Vector3(0, 0, bar);
            int hp = HeroAgent.curHero.hp;
            RunTo(bar - 6);
            Do("swipe down");
            RunTo(bar + 3);
            Assert.Equal(hp, HeroAgent.curHero.hp);
        });
    }

    [Fact]
    public void CameraLens_StartsWideThenEases_SprintPullsBackWithSpeedLines()
    {
        // Sprint stock is saved and one is added; the finally block restores it.
        int sprint = DataPowerUp.GetPowerUp(302).num;
        DataPowerUp.ModifyNum(302, 1);
        Transform rig = GameCamera.Instance.transform;
        GameObject speedLines = rig.Find("Cam_Speed").gameObject;
        try
        {
            InRun(() =>
            {
                // The rig starts 5.5 to 6 behind the hero and settles at 4 behind within 1.1 s.
                Assert.InRange(rig.position.z - HeroPos.z, -6f, -5.5f);
                Wait(1.1f);
                Assert.Equal(-4, rig.position.z - HeroPos.z, 3);
                Assert.False(speedLines.activeSelf);
                // Sprinting pulls the rig back to 6 behind and turns on the speed lines. Both
                // return 0.6 s after the sprint ends.
                Click("UI/ViewGame/left/powerUp_302", 0.6f);
                Assert.Equal(-6, rig.position.z - HeroPos.z, 3);
                Assert.True(speedLines.activeSelf);
                // Waits for the sprint to finish, for at most 900 frames.
                for (int i = 0; i < 900 && HeroAgent.curHero.isSprint; i++) EngineLoop.Frame();
                Wait(0.6f);
                Assert.Equal(-4, rig.position.z - HeroPos.z, 3);
                Assert.False(speedLines.activeSelf);
            });
        }
        finally
        {
            RestoreStock(302, sprint);
        }
    }
}
