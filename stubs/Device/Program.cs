// The stand-in phone's console: boots the app, then runs each typed command (README); end of input closes the app.
using System.Reflection;

Console.Write(Handset.Boot(Assembly.Load("OBRINOR")));
for (string line; (line = Console.ReadLine()) != null;)
{
    try
    {
        Console.Write(Handset.Do(line));
    }
    catch (Exception e)
    {
        Console.WriteLine($"error: {e.Message}");
    }
}
Console.Write(Handset.Close());
