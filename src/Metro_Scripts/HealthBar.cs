using UnityEngine;

// The health bar overlaid on a man in game (Character.personalHealthBar refers to it).
public class HealthBar : MonoBehaviour
{
}
