// Rules the jobs rest on, checked through the game's own classes in the example's scenes (or plain objects where no manager is needed).
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using XInputDotNetPure;
using Xunit;
using static Augment.Target;

/// <summary>
/// Every test drives the game's own classes through the static Host and Manager, which all tests
/// share. The assembly attribute in Play.cs stops the tests from running in parallel. Most tests
/// start with Go, so each of those gets its own data folder.
/// </summary>
public class RuleTests
{
    /// <summary>
    /// Read through Manager.Game on each use, so it names the player of the scene loaded last;
    /// tests copy it into a local right after Go.
    /// </summary>
    static Player P => Manager.Game.Player;
    static void Run(int n) => Host.RunFrames(n);
    /// <summary>
    /// Only builds a unique path under the temp folder; nothing here creates the folder.
    /// </summary>
    static string NewData() => Path.Combine(Path.GetTempPath(), "t-" + Guid.NewGuid().ToString("N"));

    // Starts a scene (fresh data folder, or the given one) unpaced: no rule here times itself on the real clock.
    static string Go(string scene, string data = null) => Play.Start(scene, data, paced: false);

    /// <summary>
    /// Passes the augment built by Scenes.Aug to the actor through its inspector entry point, then
    /// runs one frame before the caller checks the stat.
    /// </summary>
    static void Give(Actor a, Augment.Target t, float mod, float duration, string name)
    {
        a.GiveAugmentFromInspector(Scenes.Aug(t, mod, duration, name));
        Run(1);
    }

    /// <summary>
    /// The player starts with 50 armor and 100 health. A hit of 30 takes armor to 20. The next 30
    /// uses the last 20 of armor and takes the other 10 from health, giving 0 and 90. Heal caps
    /// health at 100, and Shield(-1) refills armor to 50.
    /// </summary>
    [Fact]
    public void ActorArmorTakesDamageBeforeHealthAndDeathDropsTheAugments()
    {
        Go("story");
        var p = P;
        p.Hurt(30);
        Assert.Equal((20f, 100f), (p.Armor, p.Health));
        p.Hurt(30);
        Assert.Equal((0f, 90f), (p.Armor, p.Health));
        p.Hurt(-5); p.Heal(-5);                        // only -1 kills or heals fully
        Assert.Equal(90f, p.Health);
        p.Heal(500); p.Shield(-1);
        Assert.Equal((50f, 100f), (p.Armor, p.Health));

        // OnActorDeath is static, so the counting handler is removed in finally; otherwise it
        // would still be attached in later tests.
        int deaths = 0;
        Actor.DeathAction count = () => deaths++;
        Actor.OnActorDeath += count;
        try
        {
            Give(p, MoveSpeed, 3f, 30f, "Speed Boost");
            // Base move speed 5 plus the boost's 3.
            Assert.Equal(8f, p.Movement.moveSpeed);
            p.Kill();
            // 45 frames pass between the kill and the checks, and by then the death counter must
            // read exactly one.
            Run(45);
            Assert.Equal(5f, p.Movement.moveSpeed);        // death drops its augments
            Assert.Equal(1, deaths);
            p.Revive();                                // back whole, and unhurt for a while
            // A 60 point hit right after the revive leaves armor and health untouched.
            p.Hurt(60);
            Assert.Equal((true, 50f, 100f), (p.gameObject.activeSelf, p.Armor, p.Health));
            // At the 60 frames per game second shown by the timer test, 190 frames is just over
            // three seconds. After that, the same 60 points cost all 50 armor and 10 health.
            Run(190);
            p.Hurt(60);
            Assert.Equal((0f, 90f), (p.Armor, p.Health));
        }
        finally { Actor.OnActorDeath -= count; }
        Play.NoExceptions();
    }

    /// <summary>
    /// An augment with the same name and stat is renewed if its value is equal, replaced if its
    /// value is better and refused if worse. An augment with another name on the same stat adds to
    /// it. Each checked value is the base stat plus the live augments.
    /// </summary>
    [Fact]
    public void AugmentsApplyRenewGiveWayToBetterOnesStackAndExpire()
    {
        Go("story");
        var p = P;
        Give(p, MoveSpeed, 3f, 1f, "Speed Boost");
        Assert.Equal(8f, p.Movement.moveSpeed);
        Run(30);
        Give(p, MoveSpeed, 3f, 1f, "Speed Boost");     // the same again: renewed, not stacked
        Assert.Equal(8f, p.Movement.moveSpeed);
        // Renewing resets the timer to the full second even though 30 frames, half a second, had
        // run; the range allows for the frame Give runs.
        Assert.InRange(p.Augments.Single().RemainingSeconds, 0.95f, 1f);
        Give(p, MoveSpeed, 4f, 1f, "Speed Boost");     // a better one replaces it
        Give(p, MoveSpeed, 2f, 1f, "Speed Boost");     // a worse one is refused
        // 5 + 4 = 9: the 4 replaced the 3, and the 2 was refused.
        Assert.Equal(9f, p.Movement.moveSpeed);
        Assert.Single(p.Augments);
        Give(p, MoveSpeed, -2f, 1f, "Slowed");         // another augment of the same stat counts too
        Assert.Equal(7f, p.Movement.moveSpeed);
        Assert.Equal(2, p.Augments.Count);
        // 70 frames pass the one-second duration of both augments, so the stat falls back to 5.
        Run(70);
        Assert.Equal(5f, p.Movement.moveSpeed);
        Assert.Equal(0, p.Augments.Count);

        Give(p, RateOfFire, -0.1f, 5f, "Rapid Fire");  // for the rate of fire (seconds a shot) lower is better
        // -0.05 lowers the rate less than -0.1, so it counts as worse and is refused; the base of
        // 0.2 minus 0.1 stays at 0.1.
        Give(p, RateOfFire, -0.05f, 5f, "Rapid Fire");
        Assert.Equal(0.1f, p.Combat.rateOfFire, 4);
        // -0.15 beats -0.1 and replaces it: 0.2 - 0.15 = 0.05.
        Give(p, RateOfFire, -0.15f, 5f, "Rapid Fire");
        Assert.Equal(0.05f, p.Combat.rateOfFire, 4);

        p.Hurt(100);                                   // armor 0, health 50
        Give(p, Health, 20f, 2f, "Regeneration");      // health over a duration is regeneration
        // 130 frames is about 2.17 seconds, past the full 2 seconds, so health climbs from 50
        // toward 70; the range leaves room for frame rounding.
        Run(130);
        Assert.InRange(p.Health, 68f, 72.5f);
        float healed = p.Health;
        Give(p, Health, 10f, 0f, "");                  // without a duration it is given at once
        Assert.Equal(healed + 10f, p.Health);
        // Max health becomes 100 + 25 = 125 for one second, and Heal(-1) fills health to the new
        // maximum.
        Give(p, MaxHealth, 25f, 1f, "");
        p.Heal(-1);
        Assert.Equal((125, 125f), (p.MaxHealth, p.Health));
        Run(70);
        // When the augment expires, max health returns to 100 and health is pulled down with it.
        Assert.Equal((100, 100f), (p.MaxHealth, p.Health));
        Play.NoExceptions();
    }

    /// <summary>
    /// No scene is loaded; the timer counts on Host frames alone, unpaced.
    /// </summary>
    [Fact]
    public void CountdownTimerCountsGameTimeOnceStarted()
    {
        Host.Reset(NewData());
        Host.Paced = false;
        var t = new CountdownTimer(1f);
        Run(30);
        // Before Start, Update reports false and the time stays full however many frames pass.
        Assert.False(t.Update());
        Assert.Equal(1f, t.RemainingSeconds);
        t.Start();
        Run(30);
        t.Update();
        // 30 frames count as half a second, so one frame here is 1/60 s of game time.
        Assert.Equal(0.5f, t.RemainingSeconds, 3);
        Time.timeScale = 0f;                           // paused
        Run(30);
        t.Update();
        // With timeScale at 0 no game time passes, so the remaining time holds.
        Assert.Equal(0.5f, t.RemainingSeconds, 3);
        Time.timeScale = 1f;
        t.Restart();
        Assert.Equal(1f, t.RemainingSeconds);
        // 61 frames go just past the full second. The remaining time stops at 0 instead of going
        // negative, and Update reports true.
        Run(61);
        Assert.True(t.Update());
        Assert.True(t.Finished);
        Assert.Equal(0f, t.RemainingSeconds);
    }

    /// <summary>
    /// Six quests with one objective each are written to the quests folder and deleted in finally.
    /// The log has five tracking slots and tracks each quest as it is given. Once the slots are
    /// full, the newest quest takes the last slot from the quest before it.
    /// </summary>
    [Fact]
    public void QuestLogTracksFiveQuestsAndTheHudShowsThem()
    {
        Go("story");
        var names = Enumerable.Range(1, 6).Select(i => "rule_q" + i).ToArray();
        try
        {
            foreach (var n in names)
                File.WriteAllText(Manager.Files.QuestsDir + "/" + n + ".xml",
                    $"<quest name=\"{n}\"><vars><done value=\"false\"/></vars><stage><objective var=\"done\" target=\"true\" description=\"d\"/></stage></quest>");
            var log = P.QuestLog;
            int tracked = 0;
            log.OnTrackQuest += () => tracked++;
            foreach (var n in names) P.GiveQuest(new Quest(n));
            // Returns the names in slot order, with null for an empty slot; Shown sorts the HUD's
            // names so its check does not depend on child order.
            string[] Tracked() => log.TrackedQuests.Select(q => q?.SystemName).ToArray();
            string[] Shown() => Play.Object("QuestViewer").transform.GetComponentsInChildren<QuestDisplay>().Select(d => d.questName.text).OrderBy(s => s).ToArray();
            Assert.Equal(names, log.Quests.Select(q => q.SystemName));
            Assert.Equal(new[] { "rule_q1", "rule_q2", "rule_q3", "rule_q4", "rule_q6" }, Tracked());   // the sixth takes the last slot
            Assert.False(log.GetQuest("rule_q5").IsTracked);
            Run(3);
            Assert.Equal(new[] { "rule_q1", "rule_q2", "rule_q3", "rule_q4", "rule_q6" }, Shown());
            log.UntrackQuest("rule_q2");
            log.TrackQuest("rule_q5");                 // takes the freed slot
            log.TrackQuest("rule_q5");                 // already tracked: nothing
            // rule_q5 goes into rule_q2's old slot at index 1, not at the end.
            Assert.Equal(new[] { "rule_q1", "rule_q5", "rule_q3", "rule_q4", "rule_q6" }, Tracked());
            // Six tracks on giving plus one for rule_q5; the untrack and the repeated track add
            // nothing.
            Assert.Equal(7, tracked);
            Run(3);
            Assert.Equal(new[] { "rule_q1", "rule_q3", "rule_q4", "rule_q5", "rule_q6" }, Shown());
        }
        finally { foreach (var n in names) File.Delete(Manager.Files.QuestsDir + "/" + n + ".xml"); }
        Play.NoExceptions();
    }

    [Fact]
    public void QuestAffectorOperatorsChangeTheQuestVariables()
    {
        Go("story");
        var crystal = Play.Find<Item>("Crystal");
        var qa = crystal.GetComponent<QuestAffector>();
        // Interacting with the crystal runs its QuestAffector on the change string set here;
        // Affect returns the variable named by the string's first word.
        string Affect(string change)
        {
            qa.variableAffectString = change;
            crystal.Interact();
            return P.QuestLog.GetQuest("first_contact").Variables[change.Split(' ')[0]];
        }
        P.GiveQuest(new Quest("first_contact"));
        Assert.Equal("7", Affect("aliensKilled = 7"));
        Assert.Equal("10", Affect("aliensKilled += 3"));
        Assert.Equal("6", Affect("aliensKilled -= 4"));
        Assert.Equal("12", Affect("aliensKilled *= 2"));
        // 12 / 5 gives 2: the division drops the fraction.
        Assert.Equal("2", Affect("aliensKilled /= 5"));
        // The right side may name a variable: 2 + 2 = 4.
        Assert.Equal("4", Affect("aliensKilled += aliensKilled"));
        Affect("foundCrystal = true");
        Assert.Equal("true", Affect("spokeToElder = foundCrystal"));
        // 4 kills already meet the later stage's target, so setting the last first-stage flag
        // completes both stages.
        Assert.True(P.QuestLog.GetQuest("first_contact").IsComplete);   // both stages were met at once
        Assert.Equal("false", Affect("foundCrystal = false"));
        Play.Find<AlienNormal>("Alien").Kill();        // the alien's affector acts on its death
        Run(45);
        // The alien's death raises the count by one, from 4 to 5.
        Assert.Equal("5", P.QuestLog.GetQuest("first_contact").Variables["aliensKilled"]);
        Play.NoExceptions();
    }

    /// <summary>
    /// Stage 0 needs both flags. Stage 1 needs aliensKilled to reach its target, which 0 does not
    /// and 2 does.
    /// </summary>
    [Fact]
    public void QuestObjectivesCompleteStagesAndTheStateIsSavedTempFirst()
    {
        Go("story");
        var q = new Quest("first_contact");
        P.GiveQuest(q);
        bool[] Done() => q.CurrentStage.Objectives.Select(o => o.IsComplete).ToArray();
        Assert.Equal("First Contact", q.Name);
        Assert.Equal(new[] { "Speak to the elder", "Find the crystal" }, q.CurrentStage.Objectives.Select(o => o.Description));
        q.SetVar("foundCrystal", "true");
        // Only the crystal objective is met, so the stage index stays at 0.
        Assert.Equal(new[] { false, true }, Done());
        Assert.Equal(0, q.StageIndex);
        q.SetVar("spokeToElder", "true");
        Assert.Equal(1, q.StageIndex);
        Assert.Equal("Kill an alien", q.CurrentStage.Objectives.Single().Description);
        Assert.Equal(new[] { false }, Done());
        P.QuestLog.UntrackQuest("first_contact");
        q.SetVar("aliensKilled", "0");
        // The save holds the quest still open, with aliensKilled at 0.
        Manager.Files.SaveGame();
        q.SetVar("aliensKilled", "2");                 // at least the target completes it
        Assert.True(q.IsComplete);
        Assert.Null(q.CurrentStage);
        Assert.True(new Quest("first_contact").IsComplete);   // the unsaved (temp) state comes first
        Play.NoExceptions();
    }

    /// <summary>
    /// The elder's entry exchange is read to its end and the game is then saved, so the next start
    /// opens the follow-up section.
    /// </summary>
    [Fact]
    public void DialogueFollowsALanguageChangeMidwayAndReadsItsUnsavedPlaceFirst()
    {
        Go("story");
        var elder = Play.Find<NPC>("Elder");
        var d = Manager.Dialogue;
        string Next() => d.ActiveDialogue.GetNextMessage()?.Words;
        d.StartDialogue(elder);                        // the entry exchange (JobTests.Dialogue checks its lines and commands)
        while (Next() != null) { }
        d.EndDialogue();
        Manager.Files.SaveGame();                      // saved place: the entry's next exchange
        d.StartDialogue(elder);                        // the follow-up section the entry asked for
        Assert.Equal("Back already, Hero? Have you found the crystal?", d.ActiveDialogue.CurrentMessage.Words);
        Manager.Game.ChangeLanguage("spanish");        // midway: the next line comes in the new language, its names filled
        Assert.Equal("Todavía no, Elder. Me encargo.", Next());
        Assert.Null(Next());
        d.EndDialogue();
        d.StartDialogue(elder);                        // the unsaved place (the follow-up) comes before the saved one
        // The earlier language change stays in force, so the follow-up's first line now reads in
        // Spanish.
        Assert.Equal("¿Ya de vuelta, Hero? ¿Has encontrado el cristal?", d.ActiveDialogue.CurrentMessage.Words);
        d.EndDialogue();
        Run(2);
        Play.NoExceptions();
    }

    /// <summary>
    /// A pirate localization holding only the resume string is written here and deleted in finally.
    /// </summary>
    [Fact]
    public void LocalizationFallsBackToEnglishThenToAFailureNotice()
    {
        Go("story");
        var f = Manager.Files;
        var pirate = f.LocalizationDir + "/pirate.xml";
        try
        {
            File.WriteAllText(pirate, "<pirate><general><resume string=\"Weigh anchor\"/></general></pirate>");
            // No klingon file exists, so the change fails.
            Assert.False(Manager.Game.ChangeLanguage("klingon"));
            // The name is accepted without regard to case and stored in lowercase.
            Assert.True(Manager.Game.ChangeLanguage("Pirate"));
            Assert.Equal("pirate", Manager.Game.Language);
            // Keys missing from the pirate file come from English, and a slash in a key reaches
            // into a nested section.
            Assert.Equal("Yes", f.GetLocalizedString("$yes"));
            Assert.Equal("Wave", f.GetLocalizedString("$survival/survivalWave"));
            // A key found in neither language yields this notice instead of failing.
            Assert.Equal("LOCALIZATION FAILURE, REPAIR LOCALIZATION FILES.", f.GetLocalizedString("$nowhere"));
            Assert.Equal("First Contact", new Quest("first_contact").Name);
            Manager.Dialogue.StartDialogue(Play.Find<NPC>("Elder"));
            Assert.Equal("Welcome, Hero. I am Elder, elder of this colony.", Manager.Dialogue.ActiveDialogue.CurrentMessage.Words);
            Manager.Dialogue.EndDialogue();
            Run(2);
            Manager.Game.Pause();
            Run(2);
            // The pause menu mixes both files: resume comes from the pirate file and save from
            // English. The two frames after Pause let the menu fill.
            Assert.Equal(("Weigh anchor", "Save Game"), (Play.Text("ResumeButtonText"), Play.Text("SaveButtonText")));
        }
        finally { File.Delete(pirate); }
        Play.NoExceptions();
    }

    [Fact]
    public void ABadSettingsFileIsReplacedWithWorkingSettings()
    {
        // The data folder is made by hand with a settings file that is not XML, and the main scene
        // is then started on it twice.
        var data = NewData();
        var file = Path.Combine(data, "data", "settings.xml");
        // Reads the value attribute of the single element with that name in the saved settings.
        string Saved(string node) => XDocument.Load(file).Descendants(node).Single().Attribute("value").Value;
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, "<settings><audio>");  // not XML
        Go("main", data);
        // The broken file has been rewritten with working values: language english and a type
        // speed of 40.
        Assert.Equal("english", Saved("language"));
        Assert.Equal(40, Manager.UI.typeSpeed);
        File.WriteAllText(file, File.ReadAllText(file).Replace("\"english\"", "\"klingon\""));   // a language the game lacks
        // Starting again on the same folder reads the edited file. Its unknown language is
        // replaced by english both in the game and on disk.
        Go("main", data);
        Assert.Equal("english", Manager.Game.Language);
        Assert.Equal("english", Saved("language"));
        Play.NoExceptions();
    }

    /// <summary>
    /// Buttons report down only on their first frame and up on the frame after release. The device
    /// in use decides which bindings count.
    /// </summary>
    [Fact]
    public void InputControlsAreLookedUpOnTheDeviceInUse()
    {
        Go("main");
        var input = Manager.InputInfo;
        Host.SetKey(KeyCode.Return, true);
        Run(2);                                        // held: down on its first frame only
        Assert.False(input.GetButtonDown("Submit"));
        Host.SetKey(KeyCode.Return, false);
        Run(1);
        Assert.True(input.GetButtonUp("Submit") && !input.GetButton("Submit"));
        Play.Frames(1, KeyCode.Space);                 // the second key of a control
        Assert.True(input.GetButtonDown("Submit"));
        Play.Frames(1, KeyCode.Tab);
        Assert.True(input.GetButtonDown("Change Weapon"));
        Assert.False(input.GetButton("Jump"));
        Play.Frames(1, KeyCode.D, KeyCode.S);
        // D gives +1 on x and S gives -1 on y.
        Assert.Equal((1f, -1f), (input.GetAxis("Move").X, input.GetAxis("Move").Y));
        Play.Frames(1, KeyCode.A, KeyCode.D);
        Assert.True(input.GetAxis("Move").IsZero);

        GamePad.Connect(PlayerIndex.One);
        GamePad.Connect(PlayerIndex.Two);
        GamePad.SetTrigger(PlayerIndex.One, false, 0.4f);   // below the trigger's activation
        Run(1);
        Assert.False(input.GetButton("Shoot"));
        GamePad.SetTrigger(PlayerIndex.One, false, 0.6f);
        Run(1);
        Assert.True(input.GetButtonDown("Shoot"));
        GamePad.SetThumbStick(PlayerIndex.One, true, 0.3f, -0.5f);
        Run(1);
        Assert.Equal((0.3f, -0.5f), (input.GetAxis("Move").X, input.GetAxis("Move").Y));
        // GetAxis passes the stick's values through, while GetAxisRaw gives each axis's sign:
        // (0.3, -0.5) becomes (1, -1).
        Assert.Equal((1f, -1f), (input.GetAxisRaw("Move").X, input.GetAxisRaw("Move").Y));
        GamePad.SetButton(PlayerIndex.Two, "B", true);
        Run(1);
        Assert.True(input.GetButtonDown(PlayerIndex.Two, "Cancel"));
        // Pad two's B counts only when pad two is asked for; the call without an index does not
        // see it.
        Assert.False(input.GetButton("Cancel"));
        Host.MousePosition = new Vector3(10, 10, 0);   // the mouse moves: the keyboard's controls count again
        Run(1);
        Assert.Equal(InputManager.InputMethod.MouseAndKeyboard, input.CurrentInputMethod);
        // The stick still sits at (0.3, -0.5), yet Move reads zero once the keyboard is the input
        // method.
        Assert.True(input.GetAxis("Move").IsZero);
        Play.NoExceptions();
    }

    /// <summary>
    /// Player two joins by holding A on a second pad, which brings in Manager.Game.Buddy.
    /// </summary>
    [Fact]
    public void CameraZoomsOutForTwoPlayersAndHoldsThemWithinItsBounds()
    {
        Go("story");                                   // multiplayer: zooms out as the players part from 5 to 7.5 units, holding them within
        GamePad.Connect(PlayerIndex.Two);
        GamePad.SetButton(PlayerIndex.Two, "A", true);
        Run(2);
        var b = Manager.Game.Buddy;
        P.transform.position = Vector3.zero;
        b.transform.position = new Vector3(6f, 0f, 0f);
        Run(2);
        // At 6 units apart the camera size is 1.78, and the buddy stays where it was put.
        Assert.Equal((1.78f, 6f), (MathF.Round(Camera.main.orthographicSize, 2), b.transform.position.x));
        b.transform.position = new Vector3(9f, 0f, 0f);
        Run(2);
        Assert.Equal(2.2f, Camera.main.orthographicSize, 3);
        // At 9 units apart the pair is pulled back to 7.5, so the check is on their difference and
        // not on either position.
        Assert.Equal(7.5f, b.transform.position.x - P.transform.position.x, 1);
        Play.NoExceptions();
    }
}
