/*
 * Groups augments into seven lists by the stat they target, so the owner can add, expire, end and
 * walk them as one collection. Add ignores Health and Armor targets and, when an augment with the
 * same name is already in its list, lets Augment.Better decide whether the old one is renewed,
 * replaced or kept. Check polls every stored augment and drops those whose own Check returns true.
 * Each augment's List points back to this collection while it is stored and is set to null when
 * Add replaces it or Remove takes it out.
 */
using System.Collections.Generic;

public class AugmentList : IEnumerable<Augment>
{
    //0: EMPTY    
    //1: HEALTH REGEN
    //2: MAX HEALTH
    //3: ARMOR REGEN
    //4: MAX ARMOR
    //5: RATE OF FIRE
    //6: MOVESPEED
    List<Augment>[] allAugments = new List<Augment>[7];


    /// <summary>
    /// Fills every slot with an empty list, so Count, Check, Clear, EndAll and the enumerator can
    /// walk all seven slots without null checks.
    /// </summary>
    public AugmentList()
    {
        for (int i = 0; i < allAugments.Length; i ++)
        {
            allAugments[i] = new List<Augment>();
        }
    }


    /// <summary>
    /// Each getter builds a new array, so changing it does not change the stored list, and it does
    /// not show later additions or removals.
    /// </summary>
    public Augment[] EmptyAugments { get { return allAugments[0].ToArray(); } }
    public Augment[] HealthRegenAugments { get { return allAugments[1].ToArray(); } }
    public Augment[] MaxHealthAugments { get { return allAugments[2].ToArray(); } }
    public Augment[] ArmorRegenAugments { get { return allAugments[3].ToArray(); } }
    public Augment[] MaxArmorAugments { get { return allAugments[4].ToArray(); } }
    public Augment[] RateOfFireAugments { get { return allAugments[5].ToArray(); } }
    public Augment[] MoveSpeedAugments { get { return allAugments[6].ToArray(); } }

    private List<Augment> Empties { get { return allAugments[0]; } set { allAugments[0] = value; } }
    private List<Augment> HealthRegens { get { return allAugments[1]; } set { allAugments[1] = value; } }
    private List<Augment> MaxHealths { get { return allAugments[2]; } set { allAugments[2] = value; } }
    private List<Augment> ArmorRegens { get { return allAugments[3]; } set { allAugments[3] = value; } }
    private List<Augment> MaxArmors { get { return allAugments[4]; } set { allAugments[4] = value; } }
    private List<Augment> RateOfFires { get { return allAugments[5]; } set { allAugments[5] = value; } }
    private List<Augment> MoveSpeeds { get { return allAugments[6]; } set { allAugments[6] = value; } }

    /// <summary>
    /// Sums the seven lists, so null entries are counted too, although the enumerator skips them.
    /// </summary>
    public int Count
    {
        get
        {
            int count = 0;
            foreach(List<Augment> list in allAugments)
            {
                count += list.Count;
            }
            return count;
        }
    }


    public void Check()
    {
        foreach (List<Augment> augList in allAugments)
        {
            if (augList.Count > 0)
            {
                for(int i = 0; i < augList.Count; i ++)
                {
                    if(augList[i] != null)
                    {
                        if (augList[i].Check())
                        {
                            augList.Remove(augList[i]);
                            // Removing shifts the next augment down into slot i, and the decrement
                            // makes the loop check that slot again. For example, with [a, b] where
                            // a is done, a is removed, i goes from 0 to -1 and back to 0, and b is
                            // then checked.
                            i--;
                        }
                    }
                }
            }
        }
    }


    public void Add(Augment augment)
    {
        // These two targets are never stored, and their List is left unset.
        if (augment.TargetField == Augment.Target.Health || augment.TargetField == Augment.Target.Armor)
            return;

        List<Augment> relevantList = GetRelevantList(augment.TargetField);
        // Matching is by Name, so a second augment with the same name never gets its own entry.
        if (!relevantList.Exists(x => x.Name == augment.Name))
        {
            augment.List = this;
            relevantList.Add(augment);
        }
        else
        {
            foreach (Augment aug in relevantList)
            {
                if (aug.Name == augment.Name)
                {
                    // A null result renews the stored augment and drops the new one. The new
                    // augment wins only when Better returns it; if Better returns the stored one,
                    // nothing changes.
                    Augment better = Augment.Better(aug, augment);
                    if (better == null)
                    {
                        aug.Renew();
                    }
                    else if (better == augment)
                    {
                        aug.Unapply();
                        aug.List = null;
                        relevantList.Remove(aug);
                        augment.List = this;
                        relevantList.Add(augment);
                        // The break is needed because the list was just changed, and moving the
                        // foreach on would throw InvalidOperationException.
                        break;
                    }
                }
            }
        }
    }


    /// <summary>
    /// Matches with Equals rather than Name and takes out only the first match.
    /// </summary>
    public void Remove(Augment augment)
    {
        var relevantList = GetRelevantList(augment.TargetField);
        for (int i = 0; i < relevantList.Count; i++)
        {
            if (relevantList[i].Equals(augment))
            {
                relevantList[i].List = null;
                relevantList.RemoveAt(i);
                break;
            }
        }
    }


    public void Clear()
    {
        foreach(List<Augment> list in allAugments)
        {
            list.Clear();
        }
    }

    /// <summary>
    /// Calls End on the first match but leaves it in the list.
    /// </summary>
    public void End(Augment augment)
    {
        var relevantList = GetRelevantList(augment.TargetField);
        for (int i = 0; i < relevantList.Count; i++)
        {
            if (relevantList[i].Equals(augment))
            {
                relevantList[i].End();
                break;
            }
        }
    }

    public void EndAll()
    {
        foreach(List<Augment> augList in allAugments)
        {
            foreach (Augment aug in augList)
            {
                aug.End();
            }
        }
    }


    /// <summary>
    /// Health, Armor and any target not listed get null; Add returns before calling this for Health
    /// and Armor.
    /// </summary>
    private List<Augment> GetRelevantList(Augment.Target targetField)
    {
        switch (targetField)
        {
            case Augment.Target.Empty:
                return Empties;
            case Augment.Target.ArmorRegen:
                return ArmorRegens;
            case Augment.Target.HealthRegen:
                return HealthRegens;
            case Augment.Target.MaxArmor:
                return MaxArmors;
            case Augment.Target.MaxHealth:
                return MaxHealths;
            case Augment.Target.MoveSpeed:
                return MoveSpeeds;
            case Augment.Target.RateOfFire:
                return RateOfFires;
        }

        return null;
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// Yields non-null augments in slot order, from Empty through MoveSpeed.
    /// </summary>
    public IEnumerator<Augment> GetEnumerator()
    {
        foreach (List<Augment> aug in allAugments)
        {
            if(aug.Count > 0)
            {
                foreach (Augment a in aug)
                {
                    if (a != null)
                        yield return a;
                }
            }
        }
    }
}
