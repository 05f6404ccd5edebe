using UnityEngine;

namespace AnimationOrTween
{
    /// <summary>
    /// Which event should cause the tween to trigger.
    /// </summary>

    public enum Trigger
    {
        /// <summary>
        /// Trigger names ending in True or False fire only on that state of the event; the plain
        /// ones fire on both.
        /// </summary>
        OnClick,
        OnHover,
        OnPress,
        OnHoverTrue,
        OnHoverFalse,
        OnPressTrue,
        OnPressFalse,
        OnActivate,
        OnActivateTrue,
        OnActivateFalse,
        OnDoubleClick,
        OnSelect,
        OnSelectTrue,
        OnSelectFalse,
    }

    /// <summary>
    /// Whether the tweens will be enabled or disabled when the object is activated.
    /// </summary>

    public enum EnableCondition
    {
        DoNothing,
        EnableThenPlay,
        IgnoreDisabledState,
    }

    /// <summary>
    /// Whether the tweens will be disabled when the object is deactivated.
    /// </summary>

    public enum DisableCondition
    {
        /// <summary>
        /// The -1/0/1 values line up with the Direction values below.
        /// </summary>
        DisableAfterReverse = -1,
        DoNotDisable = 0,
        DisableAfterForward = 1,
    }

    /// <summary>
    /// Animation direction. Technically, an enum of 0 is "Toggle", but since there is no single common convention,
    /// it's easier for inspection purposes to use -1/0/1 as possible values.
    /// </summary>

    public enum Direction
    {
        Reverse = -1,
        Toggle = 0,
        Forward = 1,
    }
}
