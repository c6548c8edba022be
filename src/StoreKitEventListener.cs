/*
 * Declares a MonoBehaviour with a private GameManager field and no behaviour.
 */
using UnityEngine;


public class StoreKitEventListener : MonoBehaviour
{
	private GameManager GM;

}
