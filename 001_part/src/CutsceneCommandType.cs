/// <summary>
/// The action of a CutsceneCommand, in the order RunCutsceneV2 checks them. Scenes store the
/// number, so new members go at the end.
/// </summary>
public enum CutsceneCommandType
{
    Wait,
    FadeOut,
    FadeIn,
    Text,
    TextBarDisplay,
    TextBarHide,
    TextWorld,
    CameraFocus,
    CameraShake,
    ObjectActivate,
    ObjectDisable,
    ObjectEnable,
    ObjectDestroy,
    ObjectToggleComponent,
    PlayerSetState,
    PlayerAnimate,
    PlayerFacialExpression,
    PlayerAddItem,
    PlayerWarp,
    PlayerGivePage,
    ParticleEmit,
    ParticleBurst,
    ParticlePause,
    ParticleUnpause,
    SoundPlay,
    MusicReset,
    MusicFadeTo,
    LoadLevel,
    LoadLevelAsync,
    CameraSetPos,
    UnlockAch,
    UnlockTip,
    ParticleEmitStop,
    Vibrate
}
