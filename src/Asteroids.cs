/*
 * Marks asteroids and holds their hit points, which the beam lowers.
 */
using UnityEngine;
using System.Collections;

public class Asteroids : MonoBehaviour {

    public float hp;
}
