/*
 * Abstract component that requires subclasses to supply a Begin coroutine.
 */
using UnityEngine;
using System.Collections;

public abstract class TutorialBase : MonoBehaviour
{
    public abstract IEnumerator Begin();
}
