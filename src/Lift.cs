/*
 * A Moveable with no added behaviour, exposed under its own type name.
 */
using UnityEngine;

public class Lift : Moveable
{
}
