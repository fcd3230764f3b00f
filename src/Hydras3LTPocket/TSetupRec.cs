namespace Hydras3LTPocket;

public abstract partial class TSetupRec
{
    // Converts 4 bytes from position 'start', low byte first, to an int
    protected int ArrayToInt(int start)
    {
        return Arr[start] | (Arr[start + 1] << 8) | (Arr[start + 2] << 16) | (Arr[start + 3] << 24);
    }

    // Converts 4 bytes from position 'start', low byte first, to an unsigned int
    protected uint ArrayToUint(int start)
    {
        return (uint)ArrayToInt(start);
    }
}
