using System;

namespace Host
{
    // The start: dotnet run --project host -- --save save
    // Reads one player action a line from standard input and prints what comes back; the end of the input
    // quits as `quit` does.
    static class Program
    {
        static int Main(string[] args)
        {
            Session session;
            try { session = new Session(args, null); }
            catch (Exception e) when (e is ArgumentException || e is FormatException)
            {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine(Session.Usage);
                return 2;
            }
            Console.Out.Write(session.Start());
            while (!session.Ended)
            {
                Console.Out.Write(session.Do(Console.In.ReadLine()));
                Console.Out.Flush();
            }
            return 0;
        }
    }
}
