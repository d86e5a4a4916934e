// Working replacement for the InControl input library: a two-axis action made of four actions (e.g. the
// move keys), read as a Vector2: x = right - left, y = up - down.
using UnityEngine;

namespace InControl
{
    public class PlayerTwoAxisAction
    {
        readonly PlayerAction negativeX, positiveX, negativeY, positiveY;

        internal PlayerTwoAxisAction(PlayerAction negativeX, PlayerAction positiveX, PlayerAction negativeY, PlayerAction positiveY)
        {
            this.negativeX = negativeX;
            this.positiveX = positiveX;
            this.negativeY = negativeY;
            this.positiveY = positiveY;
        }

        public float X => positiveX.Value - negativeX.Value;

        public float Y => positiveY.Value - negativeY.Value;

        public Vector2 Value => new Vector2(X, Y);

        public static implicit operator Vector2(PlayerTwoAxisAction action) => action.Value;
    }
}
