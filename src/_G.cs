/// <summary>
/// Enumerations for input buttons, movement states, ranks, falcon and berserker skill choices by
/// speed, strength and special type, and skill upgrade kinds. All members take default values
/// counted from zero in declared order, so reordering them changes their integer values.
/// </summary>
public enum AllButtons
{
    Confirm,
    Cancel,
    NextSlot,
    PrevSlot,
    UseItem,
    NextRightMenu,
    Attack_Spd,
    Attack_Str,
    Attack_Spec,
    Run,
    Pause,
    Inventory,
    GetTarget
}

public enum CharacterState
{
    Idle,
    Walking,
    Trotting,
    Running,
    Jumping
}

public enum Ranks
{
    Knight,
    Falcon,
    RedWing,
    BlueSpear
}

public enum FalconSkillsSpeed
{
    falconAtckDown,
    falconMiss,
    falconAtckFalcons
}

//берсерк

public enum BerserkerSkillsStrength
{
    bersStrRotate,
    bersStrRandom,
    bersStrRangeOnce
}

public enum BerserkerSkillsSpeed
{
    bersAtckStun,
    bersAtckDefence,
    bersAtckBloodMP
}

public enum BerserkerSkillsSpecial
{
    bersSpecAngry,
    bersSpecMad,
    bersSpecBloodHP
}

public enum SkillSpeedType
{
    BullrushUP,
    SpeedArchUP,
    SpeedArcherUP
}

public enum SkillPositiveType
{
    BullrushUP, //таран
    StrengthWarriorUP, //сила духа
    RaptureOfBattle, //исступление боя
    StrengthArchUP, //сила лука
    ThroughArchUP
}
