// Stand-in for UnbiasedTime, a third-party Unity plugin whose clock the device's time setting can't move
// (timed rewards use it): here the system clock.
using System;

/// <summary>
/// The clock that timed rewards use.
/// </summary>
public class UnbiasedTime
{
    private static UnbiasedTime s_instance;

    public static UnbiasedTime Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new UnbiasedTime();
            }
            return s_instance;
        }
    }

    public DateTime Now()
    {
        return DateTime.Now;
    }
}
