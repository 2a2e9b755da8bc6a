// Framework tests: the rules of the state machine, delayed callbacks, config and volumes, on the booted game's own objects.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>A state of the test's own, registered on the booted game machine.</summary>
public class ProbeState : WState
{
    /// <summary>
    /// refuseLeave makes Leave report false, so a change away from this probe is refused. merges is
    /// what Merge answers when the probe is entered while it is already in.
    /// </summary>
    public bool refuseLeave, merges;
    public ProbeState(WStateMachine machine) : base(machine) { }
    /// <summary>
    /// Sets the phase field directly. The tests expect the machine to leave the probe on the next
    /// frame and report true to the callback passed when it was entered.
    /// </summary>
    public void Finish() { _statePhase = EStatePhase.Complete; }
    /// <summary>
    /// The check short-circuits, so base.Leave is not run at all while refuseLeave is set.
    /// </summary>
    public override bool Leave(WState nextState) { return !refuseLeave && base.Leave(nextState); }
    public override bool Merge(StateArgs stateArgs) { return merges; }
}

public class BranchProbeState : ProbeState
{
    public BranchProbeState(WStateMachine machine) : base(machine) { }
    /// <summary>
    /// The Branch level lets this state sit beside the trunk state. The tests expect entering it to
    /// leave no trunk state.
    /// </summary>
    public override EStateLevel stateLevel { get { return EStateLevel.Branch; } }
}

/// <summary>A panel of the test's own (on the thank-you view) that runs an action in its update.</summary>
public class UpdateProbePanel : WPanel
{
    public Action onUpdate;
    public UpdateProbePanel() : base("thank_panel") { }
    /// <summary>
    /// The action runs after the base update, so the test can close every panel from inside an
    /// update pass.
    /// </summary>
    public override void DoUpdate() { base.DoUpdate(); if (onUpdate != null) onUpdate(); }
}

/// <summary>
/// Shares a collection with MenuTests, so xUnit never runs the two classes at once. Both drive the
/// one game reached through WEntry.instance.
/// </summary>
[Collection("WEntry")]
public class FrameworkTests
{
    /// <summary>
    /// The probes are registered on the machine reached after this boot, so each test calls this
    /// before touching them.
    /// </summary>
    static WGameMachine BootMachine(out ProbeState probe, out BranchProbeState branch)
    {
        Game.Boot();
        WGameMachine machine = WEntry.instance.gameMachine;
        machine.RegistState(probe = new ProbeState(machine));
        machine.RegistState(branch = new BranchProbeState(machine));
        return machine;
    }

    [Fact]
    public void TrunkStatesReplaceEachOtherAndACompleteOneIsLeftWithTrue()
    {
        WGameMachine machine = BootMachine(out ProbeState probe, out BranchProbeState branch);
        var events = new List<string>();
        machine.onEnterState += t => events.Add("enter " + t.Name);
        machine.onLeaveState += t => events.Add("leave " + t.Name);
        bool? done = null;

        // Entering the branch adds no leave event. The trunk enter that follows replaces
        // GamingState, the trunk state the boot left current, which gives the three events in this
        // order.
        Assert.True(machine.Enter<BranchProbeState>());
        Assert.True(machine.Enter<ProbeState>(new StateArgs(ok => done = ok)));
        Assert.Same(probe, machine.currentTrunkState);
        Assert.False(machine.isInState<GamingState>());
        Assert.True(machine.isInState<BranchProbeState>());
        Assert.Equal(new[] { "enter BranchProbeState", "leave GamingState", "enter ProbeState" }, events);
        probe.merges = true; // a state already in merges instead of entering again
        // Enter still returns true, yet no enter or leave event is added, so the count stays at 3.
        Assert.True(machine.Enter<ProbeState>());
        Assert.Equal(3, events.Count);

        // Completion is not reported at once. The callback and the leave come on the next frame,
        // after which there is no trunk state while the branch stays.
        probe.Finish();
        Assert.Null(done);
        Game.Run("wait 1");
        Assert.True(done);
        Assert.Null(machine.currentTrunkState);
        Assert.True(machine.isInState<BranchProbeState>());
        Assert.Equal("leave ProbeState", events.Last());
    }

    [Fact]
    public void RefusedEnterReportsFalseLater()
    {
        WGameMachine machine = BootMachine(out ProbeState probe, out _);
        Assert.True(machine.Enter<ProbeState>());
        probe.refuseLeave = true;
        bool? done = null;

        // The probe refuses to leave, so the enter fails at once and the probe stays current. The
        // callback still waits one frame before it gets false.
        Assert.False(machine.Enter<GamingState>(new StateArgs(ok => done = ok)));
        Assert.Same(probe, machine.currentTrunkState);
        Assert.Null(done);
        Game.Run("wait 1");
        Assert.False(done);

        // A state left before it completes reports false too.
        probe.refuseLeave = false;
        done = null;
        // GamingState is entered and then left straight away by Leave, before it completes, so its
        // callback gets false on the next frame.
        Assert.True(machine.Enter<GamingState>(new StateArgs(ok => done = ok)));
        Assert.True(machine.Leave<GamingState>());
        Game.Run("wait 1");
        Assert.False(done);
    }

    [Fact]
    public void DelayedCallBacksRunLaterInOrder()
    {
        Game.Boot();
        var calls = new List<string>();
        WCallBackManager callBacks = WEntry.instance.GetManager<WCallBackManager>();
        // Arguments after the callback reach it as its array, so a[0] is "x". This call is added
        // first but has the longest delay, so it must run last.
        callBacks.AddCallBack(0.5f, a => calls.Add("late " + a[0]), "x");
        // A callback added while one is running is not run in the same pass: "added" shows up one
        // frame after "first" and "second".
        callBacks.AddCallBack(0, a => { calls.Add("first"); callBacks.AddCallBack(0, b => calls.Add("added")); });
        callBacks.AddCallBack(0, a => calls.Add("second"));
        Assert.Empty(calls);

        Game.Run("wait 1");
        Assert.Equal(new[] { "first", "second" }, calls);
        Game.Run("wait 1");
        Assert.Equal(new[] { "first", "second", "added" }, calls);
        // Sixty more frames cover the half-second delay, which the first two frames did not.
        Game.Run("wait 60");
        Assert.Equal(new[] { "first", "second", "added", "late x" }, calls);
    }

    [Fact]
    public void ConfigParsesItsKeysAndFallsBackToDefaults()
    {
        Game.Boot();
        try
        {
            // Spaces around '=' and both \r\n and \n line ends are accepted. The '#' line is
            // skipped, so UPDATE_MODE comes from "wifi" and reads as Wifi.
            ClientConfig.Init("CDN = http://cdn.test/snake\r\n# UPDATE_MODE=Debug\nUPDATE_MODE=wifi\nWWW_SYNC_NUM=0\nSHOW_LOG=true\nNO_SUCH_KEY=1\nFORCE_LANGUAGE=French\n");
            // The CDN value gains a trailing '/'.
            Assert.Equal("http://cdn.test/snake/", ClientConfig.REOMTE_ASSET_ROOT_PATH);
            Assert.Equal(EAssetsUpdateMode.Wifi, ClientConfig.UPDATE_MODE);
            // WWW_SYNC_NUM=0 is not taken: it stays 5 and is warned about, as is the unknown
            // NO_SUCH_KEY, which gives the two warnings counted below.
            Assert.Equal(5, ClientConfig.WWW_SYNC_NUM);
            Assert.True(ClientConfig.SHOW_LOG);
            Assert.Equal(SystemLanguage.French, ClientConfig.LANGUAGE);
            Assert.Equal(2, Game.LogLines("Warning").Count(l => l.Contains("WWW_SYNC_NUM") || l.Contains("NO_SUCH_KEY")));

            // An empty text resets every key checked here to its default. Nothing is carried over
            // from the previous Init.
            ClientConfig.Init(string.Empty);
            Assert.Equal("", ClientConfig.REOMTE_ASSET_ROOT_PATH);
            Assert.Equal(EAssetsUpdateMode.Off, ClientConfig.UPDATE_MODE);
            Assert.Equal(5, ClientConfig.WWW_SYNC_NUM);
            Assert.False(ClientConfig.SHOW_LOG);
            Assert.Equal(SystemLanguage.English, ClientConfig.LANGUAGE);
        }
        finally { ClientConfig.Init(string.Empty); }
    }

    [Fact]
    public void ConfigFileIsReadAtBootAndAMissingOneGivesDefaults()
    {
        Game.Boot();
        string assets = Path.Combine(Game.NewDataDir(), "assets");
        // The shipped streaming assets are copied into a new folder, so config.txt can be written
        // and deleted there without touching the originals.
        foreach (string file in Directory.GetFiles(Application.streamingAssetsPath, "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(assets, Path.GetRelativePath(Application.streamingAssetsPath, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        File.WriteAllText(Path.Combine(assets, "config.txt"), "UPDATE_MODE=Off\nWWW_SYNC_NUM=3\n");
        Game.Boot(assetsDir: assets);
        Assert.Equal(3, ClientConfig.WWW_SYNC_NUM);
        Assert.True(Game.Shown("home_panel"));

        File.Delete(Path.Combine(assets, "config.txt"));
        // Without config.txt the boot logs an error naming it, falls back to the default 5 and
        // still reaches the home screen.
        Game.Boot(assetsDir: assets);
        Assert.Equal(5, ClientConfig.WWW_SYNC_NUM);
        Assert.Contains(Game.LogLines("Error"), l => l.Contains("config.txt"));
        Assert.True(Game.Shown("home_panel"));
    }

    [Fact]
    public void VolumesAreKeptAcrossARestartAndTheMusicFollows()
    {
        // Boot returns the data folder, so Boot(data) below is a restart on the same saved data.
        string data = Game.Boot();
        AudioRowData music = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<AudioSheetData>().GetRowData(LDefine.BACKGROUND_AUDIO_ID);
        WAudioManager audio = WEntry.instance.GetManager<WAudioManager>();
        Assert.Equal(music.volume, MusicSource().volume, 3);
        audio.music_volume = 0.25f;
        audio.effect_volume = 0.5f;
        Game.Run("wait 1");
        // The music source plays at the row's volume times music_volume. With a row volume of 0.8,
        // for example, 0.25 gives 0.2. The change shows only after a frame has run.
        Assert.Equal(music.volume * 0.25f, MusicSource().volume, 3);

        Game.Boot(data);
        audio = WEntry.instance.GetManager<WAudioManager>();
        Assert.Equal(0.25f, audio.music_volume);
        Assert.Equal(0.5f, audio.effect_volume);
        Assert.Equal(1f, audio.golbalVolume);
        Assert.Equal(music.volume * 0.25f, MusicSource().volume, 3);
        audio.music_volume = 3; // kept within 0..1
        Game.Run("wait 1");
        // 3 is clamped to 1, so the music goes back to the row's own volume.
        Assert.Equal(1f, audio.music_volume);
        Assert.Equal(music.volume, MusicSource().volume, 3);
    }

    static AudioSource MusicSource()
    {
        // Single fails the test unless exactly one looping source is playing.
        return WEntry.instance.GetComponents<AudioSource>().Single(a => a.isPlaying && a.loop);
    }

    [Fact]
    public void PanelsReopenedWhileLoadingOpenAndUpdatesSurvivePanelsClosedByAnUpdate()
    {
        Game.Boot();
        SnakeUIManager ui = WEntry.instance.GetManager<SnakeUIManager>();
        // Closed while its view loads, then opened again before that ends: it opens with the new callback.
        var calls = new List<string>();
        // The panel is opened, closed and opened again before its view loads. One open panel is
        // expected, and only the last callback runs.
        ui.OpenPanel<RatePanel>(p => calls.Add("first"));
        ui.ClosePanel<RatePanel>();
        ui.OpenPanel<RatePanel>(p => calls.Add("again"));
        Game.Run("wait 5");
        Assert.True(ui.IsPanelOpened<RatePanel>());
        Assert.Equal(new[] { "again" }, calls);
        ui.ClosePanel<RatePanel>();

        // The first panel's update closes every panel: the ones after it are not updated.
        UpdateProbePanel probe = ui.AddLogic<UpdateProbePanel>();
        ui.OpenPanel<UpdateProbePanel>();
        Game.Run("wait 5");
        // HomePanel is focused so that it is open together with the probe during the update pass.
        ui.FocusPanel<HomePanel>();
        // An empty type list with true is expected to close every panel. The update loop must cope
        // with panels vanishing mid-pass, with no exception logged.
        probe.onUpdate = () => ui.ClosePanel(new Type[0], true);
        Game.Run("wait 1");
        Assert.False(ui.IsPanelOpened<UpdateProbePanel>() || ui.IsPanelOpened<HomePanel>());
        Assert.Empty(Game.LogLines("Exception"));
    }

    [Fact]
    public void AnimatorSwappedForADisabledOneIsTaken()
    {
        Game.Boot();
        var wrapper = new WAnimator();
        Animator first = new GameObject("first").AddComponent<Animator>(), second = new GameObject("second").AddComponent<Animator>();
        wrapper.animator = first;
        // The animation starts on the first animator, which is then disabled. Assigning the second
        // must still replace it.
        wrapper.PlayAnimation("run", 2);
        first.enabled = false;
        wrapper.animator = second;
        Assert.Same(second, wrapper.animator);
    }

    [Fact]
    public void SoundStoppedWhileLoadingLetsTheNextClipPlayOnceLoaded()
    {
        Game.Boot();
        AudioRowData row = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<AudioSheetData>().GetRowData(LDefine.BUTTON_AUDIO_ID);
        var audio = new WAudio();
        audio.AttachClip(row);
        Assert.Equal(EAudioPlayState.Loading, audio.state);
        // The sound is stopped while its clip is still loading and then attached again. After a
        // few frames of updates it must be playing, not stuck loading.
        audio.Stop();
        audio.AttachClip(row);
        for (int i = 0; i < 5; i++) { Game.Run("wait 1"); audio.DoUpdate(); }
        Assert.Equal(EAudioPlayState.Playing, audio.state);
    }

    [Fact]
    public void SheetDecimalsReadTheSameInACommaCulture()
    {
        Game.Boot();
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        try
        {
            // de-DE writes decimals with ',', so "1.5" must still read as 1.5. The finally
            // restores the saved culture for the other tests.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            Assert.Equal(1.5f, ScriptableObject.CreateInstance<ColorSheetData>().GetFloat("1.5"));
        }
        finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
    }

    [Fact]
    public void EffectReloadedTwiceKeepsOneInstanceAndStopHidesIt()
    {
        Game.Boot();
        Transform holder = new GameObject("holder").transform;
        // Effect row 10001 is loaded under holder, which starts with no children.
        var effect = new WEffect(10001, holder);
        // A forced reload while the first load is pending: the earlier result goes back to the pool.
        effect.DoUpdate();
        // true forces a reload while the load started by the first DoUpdate is still pending.
        effect.LoadGameObject(effect.rowData.resPath, true);
        effect.DoUpdate();
        Game.Run("wait 5");
        effect.DoUpdate();
        // Only one instance ends up under holder: the earlier result is not left behind as a
        // second child.
        Assert.Equal(1, holder.childCount);
        Assert.True(effect.loadGameobject.activeSelf);
        // Stop hides the loaded object instead of removing it.
        effect.Stop();
        Assert.False(effect.loadGameobject.activeSelf);
    }
}
