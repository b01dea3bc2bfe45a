// Stand-in for the game server: the tutorial's methods (the step the player has reached), computed
// from the request and the player's state.
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public sealed partial class AppMethods
    {
        /// <summary>A new account (session/createuserdata) starts at the tutorial's first step, its battle.</summary>
        private const int FirstTutorialStep = 1;

        private void AddTutorialMethods()
        {
            table["player/settutorialstep"] = SetTutorialStep;
        }

        /// <summary>params: [step]. Keeps the tutorial step the client reports (100 = done); the reply carries the user data.</summary>
        private JObject SetTutorialStep(RpcParams p)
        {
            int step = p.Int(0);
            state.Player["userdata"]["tutorial_step"] = step;
            return new JObject { ["userdata"] = state.Userdata() };
        }
    }
}
