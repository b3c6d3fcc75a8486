/*
 * Declares an empty component with no fields or behaviour of its own.
 */
using UnityEngine;
using JsonFx.Json;
using Ionic.Zip;

public class LoadingGUI : MonoBehaviour {
}
