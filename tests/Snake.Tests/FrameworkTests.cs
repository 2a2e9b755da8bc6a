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
    public bool refuseLeave, merges;
    public ProbeState(WStateMachine machine) : base(machine) { }
    public void Finish() { _statePhase = EStatePhase.Complete; }
    public override bool Leave(WState nextState) { return !refuseLeave && base.Leave(nextState); }
    public override bool Merge(StateArgs stateArgs) { return merges; }
}

public class BranchProbeState : ProbeState
{
    public BranchProbeState(WStateMachine machine) : base(machine) { }
    public override EStateLevel stateLevel { get { return EStateLevel.Branch; } }
}

[Collection("WEntry")]
public class FrameworkTests
{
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

        Assert.True(machine.Enter<BranchProbeState>());
        Assert.True(machine.Enter<ProbeState>(new StateArgs(ok => done = ok)));
        Assert.Same(probe, machine.currentTrunkState);
        Assert.False(machine.isInState<GamingState>());
        Assert.True(machine.isInState<BranchProbeState>());
        Assert.Equal(new[] { "enter BranchProbeState", "leave GamingState", "enter ProbeState" }, events);
        probe.merges = true; // a state already in merges instead of entering again
        Assert.True(machine.Enter<ProbeState>());
        Assert.Equal(3, events.Count);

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

        Assert.False(machine.Enter<GamingState>(new StateArgs(ok => done = ok)));
        Assert.Same(probe, machine.currentTrunkState);
        Assert.Null(done);
        Game.Run("wait 1");
        Assert.False(done);

        // A state left before it completes reports false too.
        probe.refuseLeave = false;
        done = null;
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
        callBacks.AddCallBack(0.5f, a => calls.Add("late " + a[0]), "x");
        callBacks.AddCallBack(0, a => { calls.Add("first"); callBacks.AddCallBack(0, b => calls.Add("added")); });
        callBacks.AddCallBack(0, a => calls.Add("second"));
        Assert.Empty(calls);

        Game.Run("wait 1");
        Assert.Equal(new[] { "first", "second" }, calls);
        Game.Run("wait 1");
        Assert.Equal(new[] { "first", "second", "added" }, calls);
        Game.Run("wait 60");
        Assert.Equal(new[] { "first", "second", "added", "late x" }, calls);
    }

    [Fact]
    public void ConfigParsesItsKeysAndFallsBackToDefaults()
    {
        Game.Boot();
        try
        {
            ClientConfig.Init("CDN = http://cdn.test/snake\r\n# UPDATE_MODE=Debug\nUPDATE_MODE=wifi\nWWW_SYNC_NUM=0\nSHOW_LOG=true\nNO_SUCH_KEY=1\nFORCE_LANGUAGE=French\n");
            Assert.Equal("http://cdn.test/snake/", ClientConfig.REOMTE_ASSET_ROOT_PATH);
            Assert.Equal(EAssetsUpdateMode.Wifi, ClientConfig.UPDATE_MODE);
            Assert.Equal(5, ClientConfig.WWW_SYNC_NUM);
            Assert.True(ClientConfig.SHOW_LOG);
            Assert.Equal(SystemLanguage.French, ClientConfig.LANGUAGE);
            Assert.Equal(2, Game.LogLines("Warning").Count(l => l.Contains("WWW_SYNC_NUM") || l.Contains("NO_SUCH_KEY")));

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
        Game.Boot(assetsDir: assets);
        Assert.Equal(5, ClientConfig.WWW_SYNC_NUM);
        Assert.Contains(Game.LogLines("Error"), l => l.Contains("config.txt"));
        Assert.True(Game.Shown("home_panel"));
    }

    [Fact]
    public void VolumesAreKeptAcrossARestartAndTheMusicFollows()
    {
        string data = Game.Boot();
        AudioRowData music = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<AudioSheetData>().GetRowData(LDefine.BACKGROUND_AUDIO_ID);
        WAudioManager audio = WEntry.instance.GetManager<WAudioManager>();
        Assert.Equal(music.volume, MusicSource().volume, 3);
        audio.music_volume = 0.25f;
        audio.effect_volume = 0.5f;
        Game.Run("wait 1");
        Assert.Equal(music.volume * 0.25f, MusicSource().volume, 3);

        Game.Boot(data);
        audio = WEntry.instance.GetManager<WAudioManager>();
        Assert.Equal(0.25f, audio.music_volume);
        Assert.Equal(0.5f, audio.effect_volume);
        Assert.Equal(1f, audio.golbalVolume);
        Assert.Equal(music.volume * 0.25f, MusicSource().volume, 3);
        audio.music_volume = 3; // kept within 0..1
        Game.Run("wait 1");
        Assert.Equal(1f, audio.music_volume);
        Assert.Equal(music.volume, MusicSource().volume, 3);
    }

    static AudioSource MusicSource()
    {
        return WEntry.instance.GetComponents<AudioSource>().Single(a => a.isPlaying && a.loop);
    }
}
