/// <summary>
/// Names the network functions in one nested enum, one value per function.
/// </summary>
public static class NetworkingConstants
{
    public enum NETWORK_FUNCTIONS
    {
        /// <summary>
        /// First, so it is value 0, the enum's default.
        /// </summary>
        ERROR,
        SEND_NAME_CODE,
        SEND_LOBBY_GAMES,
        SEND_GAME_CODE,
        LOBBY_CREATED,
        SEND_GAME_SETTINGS,
        RECEIVE_GAME_SETTINGS,
        SEND_CONNECTION_INFO,
        JOIN_GAME,
        SEND_PLAYER_COUNT,
        UPDATE_GAME_SETTINGS,
        START_GAME,
        MOVE_PLAYER,
        PICK_UNIT,
        LOBBY_STATE,
    }
}
