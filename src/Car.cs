/*
 * Holds a car's count of spring powers in one public field.
 */
using UnityEngine;

public class Car : MonoBehaviour 
{
	public int spring_Powers;
}
