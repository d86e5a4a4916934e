/*
 * Declares a pet AI that adds nothing of its own to AIController.
 */
using UnityEngine;

public class AI_Pet : AIController {}
