namespace ZGDKWIN {

  /// <summary>
  /// Members take implicit values from zero, so default(HeroState) is TRANSPORT_IN, and reordering
  /// members changes their underlying numbers.
  /// </summary>
  public enum HeroState {

    /// <summary>
    /// Hero is appearing from interdimensional space (invincible)
    /// </summary>
    TRANSPORT_IN,
    /// <summary>
    /// Hero is transporting to another level
    /// </summary>
    TRANSPORT_OUT,
    /// <summary>
    /// Hero is receiving inputs able to change direction etc.
    /// </summary>
    IDLE,
    MOVING,
    DYING,
    /// <summary>
    /// Animation has completed, is ready to be removed from level
    /// </summary>
    DEAD,
    DEMOEND,
    /// <summary>
    /// Level is complete and exit has been found. 
    /// Used on the demo route level to move the main class to the next one
    /// </summary>
    NEXTLEVEL
  };
}
