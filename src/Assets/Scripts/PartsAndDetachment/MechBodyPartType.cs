// None: garbage that is not a body part.
public enum MechBodyPartType
{
    None,
    Head,
    Torso,
    Spine,
    LeftArm,
    RightArm,
    LeftLeg,
    RightLeg,
    PowerCrystal
}
