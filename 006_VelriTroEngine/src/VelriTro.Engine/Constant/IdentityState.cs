/*
 * Defines four ordered identity states, with NoUser fixed at zero and the rest counting upward.
 */
namespace VelriTro.Engine.Constant
{
    /***********************************************************************/
    public enum IdentityState
    {
        NoUser = 0,
        NeedLogin,
        NeedRefresh,
        Authenticated
    }
}
