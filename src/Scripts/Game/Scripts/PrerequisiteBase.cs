/*
 * Abstract component whose subclasses answer one yes-or-no requirement check through
 * meets_requirement.
 */
using UnityEngine;

public abstract class PrerequisiteBase : MonoBehaviour
{
    public abstract bool meets_requirement();
}
