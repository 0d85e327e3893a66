/*
 * Timed stat modifier for an Actor. The desired* fields hold inspector settings, while the
 * constructors fill the private runtime state. With a positive duration, a Health or Armor change
 * becomes a per-second regen fraction of the actor's maximum. Each Check call advances the timer:
 * the first call applies the mod and starts the timer, and a call after the timer finishes
 * reverses the mod for regen and other lasting targets and returns true. Better and Equals compare
 * augments of the same target.
 */
using System;
using UnityEngine;

[Serializable]
public class Augment
{
    public Target desiredTarget;
    public float desiredMod;
    public float desiredDuration;
    public string desiredName;

    /// <summary>
    /// The icon that represents the augment in the HUD.
    /// </summary>
    [Tooltip("The icon that represents the augment in the HUD.")]
    public Sprite desiredIcon;

    private float mod;
    private float duration;
    private CountdownTimer durationTimer;
    private Target targetField;
    private Actor actor;
    private Sprite icon;
    private string name;
    private bool applied;

    public Augment(Target targetField, Actor actor, float mod, float duration, Sprite icon)
    {
        this.targetField = targetField;
        this.actor = actor;
        this.mod = mod;
        this.duration = duration;
        this.icon = icon;
        // The name is generated before the regen conversion below, so it reflects the original
        // target, as in "Fortify Health".
        name = GenerateName();

        // Example: mod 50 over duration 10 on an actor with MaxHealth 100 becomes HealthRegen with
        // mod (50 / 10) / 100 = 0.05. The test reads the parameter, so the Armor check below still
        // sees the original target.
        if (targetField == Target.Health && duration > 0)
        {
            this.targetField = Target.HealthRegen;
            this.mod = (mod / duration) / actor.MaxHealth;
        }

        if (targetField == Target.Armor && duration > 0)
        {
            this.targetField = Target.ArmorRegen;
            this.mod = (mod / duration) / actor.MaxArmor;
        }

        durationTimer = new CountdownTimer(this.duration);
    }


    public Augment(Target targetField, Actor actor, float mod, float duration, Sprite icon, string name)
    {
        this.targetField = targetField;
        this.actor = actor;
        this.mod = mod;
        this.duration = duration;
        this.name = name;
        this.icon = icon;

        // A whitespace-only name is replaced by a generated one; name must not be null, or Trim
        // throws.
        if (this.name.Trim() == string.Empty)
        {
            this.name = GenerateName();
        }

        if (targetField == Target.Health && duration > 0)
        {
            this.targetField = Target.HealthRegen;
            this.mod = (mod / duration)/actor.MaxHealth;
        }

        if (targetField == Target.Armor && duration > 0)
        {
            this.targetField = Target.ArmorRegen;
            this.mod = (mod / duration)/actor.MaxArmor;
        }

        durationTimer = new CountdownTimer(this.duration);
    }


    public TimeSpan RemainingTime { get { return durationTimer.RemainingDuration; } }
    public float RemainingSeconds { get { return durationTimer.RemainingSeconds; } }
    public bool Finished { get { return durationTimer.Finished; } }
    public Target TargetField { get { return targetField; } }
    public string Name { get { return name; } }
    public float Mod { get { return mod; } }
    public float Duration { get { return duration; } }
    public Sprite Icon { get { return icon; } }
    public bool IsDisplayedOnHUD { get; internal set; }
    public AugmentList List { get; internal set; }

    /// <summary>
    /// The first call only applies the mod and always returns false. True comes only from a later
    /// call that finds the timer finished.
    /// </summary>
    public bool Check()
    {
        durationTimer.Update();
        if (!applied)
        {
            Apply();
            return false;
        }
        else if (Finished)
        {
            // Health or Armor can only remain here with no positive duration; such one-off changes
            // are kept, while every other target is reversed by subtracting mod.
            if(targetField != Target.Health && targetField != Target.Armor)
            {
                Unapply();
            }
            return true;
        }
        return false;
    }

    public void Renew()
    {
        if (durationTimer.IsRunning)
        {
            durationTimer.Restart();
        }
    }

    internal void Apply()
    {
        if (!applied)
        {
            applied = true;
            actor.AugmentField(targetField, mod);
            durationTimer.Start();
        }
    }

    internal void Unapply()
    {
        actor.AugmentField(targetField, -mod);
    }

    internal void End()
    {
        durationTimer = new CountdownTimer(0);
    }


    /// <summary>
    /// The prefix is "Fortify" for a positive mod and "Damage" otherwise; RateOfFire swaps these,
    /// so a lower rate-of-fire value counts as beneficial.
    /// </summary>
    private string GenerateName()
    {
        string prefix;
        if (mod > 0)
        {
            if(targetField == Target.RateOfFire)
                prefix = "Damage";
            else
                prefix = "Fortify";
        }
        else
        {
            if(targetField == Target.RateOfFire)
                prefix = "Fortify";
            else
                prefix = "Damage";
        }

        string suffix = targetField.ToString();
        // Puts a space before each inner capital, so "HealthRegen" becomes "Health Regen"; the
        // extra increment steps past the capital that the insert shifted right.
        for(int i = 0; i < suffix.Length; i ++)
        {
            if (char.IsUpper(suffix[i]) && i != 0)
            {
                suffix = suffix.Insert(i, " ");
                i += 1;
            }
        }

        return prefix + " " + suffix;
    }


    /// <summary>
    /// Returns the first augment if they're of the same type and the first augment's mod is greater than the second's. Returns the second augment if they're of the same type and vice versa.
    /// Returns null if the augments are not of the same type or if the augment types are equal and they're the same.
    /// </summary>
    public static Augment Better(Augment aug1, Augment aug2)
    {
        if (aug1.targetField != aug2.targetField)
            return null;

        // For RateOfFire the smaller mod wins, matching how GenerateName treats lower values.
        if(aug1.targetField == Target.RateOfFire)
        {
            if (aug1.mod < aug2.mod)
                return aug1;
            else if (aug1.mod == aug2.mod)
                return null;
            else
                return aug2;
        }
        else
        {
            if (aug1.mod > aug2.mod)
                return aug1;
            else if (aug1.mod == aug2.mod)
                return null;
            else
                return aug2;
        }
    }


    /// <summary>
    /// Augments with an Empty target match by name alone; all others must match target, mod,
    /// duration, actor reference and name. obj must be an Augment, or aug is null and reading its
    /// fields throws.
    /// </summary>
    public override bool Equals(object obj)
    {
        Augment aug = obj as Augment;
        if (targetField == Target.Empty)
            return name == aug.name;

        return targetField == aug.targetField && mod == aug.mod && duration == aug.duration && actor == aug.actor && name == aug.name;
    }


    public enum Target
    {
        Empty,
        HealthRegen,
        MaxHealth,
        ArmorRegen,
        MaxArmor,
        RateOfFire,
        MoveSpeed,
        Health,
        Armor
    }
}
