// Stand-in for Rewired's ReInput and Player: a player's actions read from the engine
// stand-in's input state (UnityEngine.Input), one plain rule for every action name. An axis
// action reads the Input axis of the same name. A button action is held while the Input axis of
// its name is not 0; "Escape" is also held in the frame the Escape key is pressed. A button is
// down (up) in the frame it is first read held (released).
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        public static PlayerHelper players { get; } = new PlayerHelper();

        public sealed class PlayerHelper
        {
            private readonly Dictionary<int, Player> _players = new Dictionary<int, Player>();

            internal PlayerHelper()
            {
            }

            public Player GetPlayer(int playerId)
            {
                Player player;
                if (!_players.TryGetValue(playerId, out player))
                {
                    player = new Player();
                    _players[playerId] = player;
                }
                return player;
            }
        }
    }

    public class Player
    {
        private class ButtonState
        {
            public int frame = -1;
            public bool held;
            public bool changed;
        }

        private readonly Dictionary<string, ButtonState> _buttons = new Dictionary<string, ButtonState>();

        internal Player()
        {
        }

        public float GetAxis(string actionName)
        {
            return Input.GetAxis(actionName);
        }

        public bool GetButton(string actionName)
        {
            return Read(actionName).held;
        }

        public bool GetButtonDown(string actionName)
        {
            ButtonState state = Read(actionName);
            return state.held && state.changed;
        }

        public bool GetButtonUp(string actionName)
        {
            ButtonState state = Read(actionName);
            return !state.held && state.changed;
        }

        /// <summary>
        /// Reads the button once a frame; it changed where it differs from its last reading.
        /// </summary>
        private ButtonState Read(string actionName)
        {
            ButtonState state;
            if (!_buttons.TryGetValue(actionName, out state))
            {
                state = new ButtonState();
                _buttons[actionName] = state;
            }
            if (state.frame != Time.frameCount)
            {
                bool held = Input.GetAxis(actionName) != 0f || (actionName == "Escape" && Input.GetKeyDown(KeyCode.Escape));
                state.changed = held != state.held;
                state.held = held;
                state.frame = Time.frameCount;
            }
            return state;
        }
    }
}
