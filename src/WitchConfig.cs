namespace BrariNor;

using System;
using System.IO;
using BepInEx.Configuration;

public class WitchConfig
{
    public const int Version = 14;

    public ConfigEntry<int> Rarity;
    public ConfigEntry<int> MaxCount;
    public ConfigEntry<int> HP;
    public ConfigEntry<int> PinDamage;

    public ConfigEntry<float> PowerLevel;

    public ConfigEntry<float> ModelScale;

    public ConfigEntry<float> PinDistance;
    public ConfigEntry<float> StareTime;
    public ConfigEntry<float> RoarTime;
    public ConfigEntry<float> RageSpeed;
    public ConfigEntry<float> PinHoldTime;
    public ConfigEntry<float> PinRoarTime;
    public ConfigEntry<float> PinAfterRoar;
    public ConfigEntry<float> PinScreamTime;
    public ConfigEntry<float> PinInterval;
    public ConfigEntry<float> PinCameraTilt;

    public ConfigEntry<float> CatchDistance;
    public ConfigEntry<float> RageSpeedMult;
    public ConfigEntry<float> RiseTime;
    public ConfigEntry<float> SightRange;
    public ConfigEntry<float> FleeSpeed;
    public ConfigEntry<float> WalkSpeed;
    public ConfigEntry<float> MaxChaseTime;
    public ConfigEntry<float> StunTime;
    public ConfigEntry<float> StunImmunity;

    public ConfigEntry<float> DetectRange;
    public ConfigEntry<float> RangeGrowth;
    public ConfigEntry<float> BaseRate;
    public ConfigEntry<float> WallMult;
    public ConfigEntry<float> FloorTolerance;
    public ConfigEntry<float> StillMult;
    public ConfigEntry<float> SprintMult;
    public ConfigEntry<float> FlashlightRate;
    public ConfigEntry<float> FlashlightRange;
    public ConfigEntry<float> FlashlightAngle;
    public ConfigEntry<float> WalkRateFar;
    public ConfigEntry<float> WalkRateNear;
    public ConfigEntry<float> LoudThreshold;
    public ConfigEntry<float> LoudNoiseStim;
    public ConfigEntry<float> NoiseMinLoudness;
    public ConfigEntry<float> SobRange;
    public ConfigEntry<float> NoiseHearRange;
    public ConfigEntry<float> NoiseRangeMult;
    public ConfigEntry<float> NoiseBoostTime;
    public ConfigEntry<float> NoiseStim;
    public ConfigEntry<float> TouchDistance;
    public ConfigEntry<float> TouchTolerance;
    public ConfigEntry<float> DecayDelay;
    public ConfigEntry<float> DecayRate;
    public ConfigEntry<float> DecayTime;

    public ConfigEntry<float> RageVolume;
    public ConfigEntry<float> MusicVolume;
    public ConfigEntry<float> NearMusicRange;
    public ConfigEntry<float> ScreamVolume;
    public ConfigEntry<float> SobVolume;

    public ConfigEntry<string> Language;

    public bool Korean => Language == null || !Language.Value.Trim().ToLowerInvariant().StartsWith("en");

    public ConfigEntry<bool> Enabled;

    public WitchConfig(ConfigFile main)
    {
        var versionStored = main.Bind("_Internal", "ConfigVersion", 0, "Do not edit / 건드리지 마세요");
        if (versionStored.Value < Version)
        {
            File.WriteAllText(main.ConfigFilePath, "");
            main.Reload();
            main.Bind("_Internal", "ConfigVersion", Version, "Do not edit / 건드리지 마세요").Value = Version;
        }

        Language = main.Bind("General", "Language", "Korean",
            new ConfigDescription("Language / 언어 : Korean (한국어) or English",
                new AcceptableValueList<string>("Korean", "English")));
        bool ko = Korean;
        string L(string k, string e) => ko ? k : e;

        Enabled = main.Bind("General", "Enabled", true,
            L("윗치를 게임에 등장시킬지 (true = 켜기, false = 끄기)", "Whether the Witch spawns at all (true = on, false = off)"));

        Rarity = main.Bind("Witch", "SpawnWeight", 3,
            L("등장 가중치. 높을수록 자주 나옴 (기본 3)", "Spawn weight. Higher = more common (default 3)"));
        MaxCount = main.Bind("Witch", "MaxPerDay", 1,
            L("하루에 등장할 수 있는 최대 수 (기본 1)", "Maximum number that can spawn per day (default 1)"));
        PinDamage = main.Bind("Witch", "Damage", 7,
            L("붙잡고 할퀼 때 한 번에 주는 피해 (기본 7, 0.35초마다)", "Damage per scratch while pinned (default 7, every 0.35s)"));
        RageSpeedMult = main.Bind("Witch", "Speed", 1f,
            L("추격 속도. 플레이어 전력질주 속도 × 이 값 (기본 1.0 = 똑같음)", "Chase speed = player sprint speed × this value (default 1.0 = same)"));
        HP = main.Bind("Witch", "HP", 10,
            L("체력. 삽 한 대 = 1 (기본 10)", "Health. One shovel hit = 1 (default 10)"));
        // ---- 아래는 내부용 설정이다 ----
        var internalPath = Path.Combine(Path.GetDirectoryName(main.ConfigFilePath),
            "BelbeZa.BrariNor.internal.cfg");
        var c = new ConfigFile(internalPath, saveOnInit: false);
        c.SaveOnConfigSet = false;

        // [Spawn]
        PowerLevel = c.Bind("Spawn", "PowerLevel", 2f, "실내 몬스터 파워 소모량");
        ModelScale = c.Bind("Spawn", "ModelScale", 1.35f, "몸집 배율 (1 = 키 1.65m)");

        // [Rage]
        StareTime = c.Bind("Rage", "StareTime", 6f, "자극이 꽉 찬 뒤 쳐다보는 시간(초). 절반이 지나면 무릎 꿇고 돌아봄");
        RoarTime = c.Bind("Rage", "RoarTime", 1.4f, "응시가 끝난 뒤 괴성 시간(초). 이후 튀어 나가 추격");
        RageSpeed = c.Bind("Rage", "RageSpeed", 11f, "추격 속도 (플레이어 속도를 못 읽을 때만 사용)");
        RiseTime = c.Bind("Rage", "RiseTime", 1f, "게이지 100% 뒤 완전히 일어선 다음 괴성까지 최소 시간(초)");
        SightRange = c.Bind("Rage", "SightRange", 25f, "처치 후 다른 플레이어를 찾는 시야 거리(m)");
        MaxChaseTime = c.Bind("Rage", "MaxChaseTime", 0f, "추격 제한 시간(초). 0이면 끝까지");
        CatchDistance = c.Bind("Rage", "CatchDistance", 1.3f, "이 거리 안에 들어오면 붙잡힘(m)");
        StunTime = c.Bind("Rage", "StunTime", 1f, "잽건/기절수류탄 스턴 시간(초)");
        StunImmunity = c.Bind("Rage", "StunImmunity", 3f, "스턴 후 다시 스턴되지 않는 시간(초)");
        FleeSpeed = c.Bind("Rage", "FleeSpeed", 8f, "처치 후 도망 속도");
        WalkSpeed = c.Bind("Rage", "WalkSpeed", 3f, "스폰 후 자리 찾아갈 때 속도");

        // [Pin]
        PinScreamTime = c.Bind("Pin", "PinScreamTime", 1.4f, "붙잡은 뒤 괴성 시간(초). 이후 할퀴기 시작");
        PinDistance = c.Bind("Pin", "PinDistance", 1.25f, "붙잡았을 때 윗치와 플레이어 사이 거리(m). 붙잡힌 사람 화면에 팔·손톱이 보이는 정도");
        PinHoldTime = c.Bind("Pin", "PinHoldTime", 1f, "바닥에 짓누른 뒤 괴성까지(초)");
        PinRoarTime = c.Bind("Pin", "PinRoarTime", 1.3f, "붙잡은 뒤 괴성 길이(초)");
        PinAfterRoar = c.Bind("Pin", "PinAfterRoar", 0.5f, "괴성 후 할퀴기 시작까지(초)");
        PinInterval = c.Bind("Pin", "PinInterval", 0.35f, "할퀴기 간격(초)");
        PinCameraTilt = c.Bind("Pin", "PinCameraTilt", 30f, "붙잡힌 사람 화면 기울기(도)");

        // [Stimulus]
        DetectRange = c.Bind("Stimulus", "DetectRange", 1.8f, "바로 옆 감지 거리(m, 윗치 중심 기준)");
        RangeGrowth = c.Bind("Stimulus", "RangeGrowth", 1f, "자극 100일 때 감지 거리 증가율 (1 = 두 배)");
        BaseRate = c.Bind("Stimulus", "BaseRate", 6f, "바로 옆에서 걸어다닐 때 초당 게이지(%) (웅크리면 0)");
        WalkRateFar = c.Bind("Stimulus", "WalkRateFar", 5f, "감지 거리 끝에서 걷거나 뛸 때 초당 게이지(%)");
        WalkRateNear = c.Bind("Stimulus", "WalkRateNear", 30f, "바로 옆에서 걷거나 뛸 때 초당 게이지(%)");
        StillMult = c.Bind("Stimulus", "StillMult", 0.5f, "가만히 서 있을 때 배율");
        SprintMult = c.Bind("Stimulus", "SprintMult", 1f, "달릴 때 배율");
        WallMult = c.Bind("Stimulus", "WallMult", 0.35f, "벽 너머일 때 배율");
        FloorTolerance = c.Bind("Stimulus", "FloorTolerance", 4f, "이 높이 차이 이상이면 다른 층으로 보고 무시");
        FlashlightRate = c.Bind("Stimulus", "FlashlightRate", 20f, "손전등을 비출 때 초당 게이지(%)");
        FlashlightRange = c.Bind("Stimulus", "FlashlightRange", 18f, "손전등 유효 거리(m)");
        FlashlightAngle = c.Bind("Stimulus", "FlashlightAngle", 18f, "손전등 원뿔 반각(도)");
        NoiseMinLoudness = c.Bind("Stimulus", "NoiseMinLoudness", 0.05f, "이 크기 이상 소리만 셈 (0~1)");
        LoudThreshold = c.Bind("Stimulus", "LoudThreshold", 0.6f, "이 크기 이상이면 큰 소리 (0~1)");
        LoudNoiseStim = c.Bind("Stimulus", "LoudNoiseStim", 30f, "큰 소리 1번당 게이지(%)");
        NoiseHearRange = c.Bind("Stimulus", "NoiseHearRange", 20f, "큰 소리를 듣는 거리(m)");
        NoiseStim = c.Bind("Stimulus", "NoiseStim", 10f, "근처에서 소리 1번당 게이지(%)");
        NoiseRangeMult = c.Bind("Stimulus", "NoiseRangeMult", 1f, "소리를 들은 뒤 서성임 감지 거리 배율");
        NoiseBoostTime = c.Bind("Stimulus", "NoiseBoostTime", 4f, "소리 효과 지속(초)");
        TouchDistance = c.Bind("Stimulus", "TouchDistance", 0.45f, "몸이 닿았다고 보는 거리(m, 몸집 배율 적용)");
        TouchTolerance = c.Bind("Stimulus", "TouchTolerance", 0.45f, "이 시간 이상 닿아 있으면 즉시 폭주(초)");
        DecayDelay = c.Bind("Stimulus", "DecayDelay", 3f, "자극이 없을 때 게이지가 내려가기 시작하는 시간(초)");
        DecayRate = c.Bind("Stimulus", "DecayRate", 5f, "초당 게이지 감소(%)");
        DecayTime = c.Bind("Stimulus", "DecayTime", 10f, "게이지가 내려가기 시작해서 0이 될 때까지 걸리는 시간(초)");

        // [Sound]
        SobVolume = c.Bind("Sound", "SobVolume", 0.75f, "흐느낌 소리 크기 (1 = 원본)");
        SobRange = c.Bind("Sound", "SobRange", 45f, "흐느낌이 들리는 최대 거리(m)");
        MusicVolume = c.Bind("Sound", "MusicVolume", 0.75f, "가까이 갔을 때 배경음 크기 (최대 1)");
        NearMusicRange = c.Bind("Sound", "NearMusicRange", 15f, "이 거리 안으로 들어오면 배경음이 들리기 시작(m)");
        RageVolume = c.Bind("Sound", "RageVolume", 1f, "추격 중 소리 크기");
        ScreamVolume = c.Bind("Sound", "ScreamVolume", 1.8f, "괴성·자극 소리 크기 (1 = 원본)");
    }
}
