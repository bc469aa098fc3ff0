public static class Program
{
    public static int Main(string[] args)
    {
        System.Console.WriteLine("usage: dotnet run --project host -- [--data DIR] [--update-url URL] [SCRIPT]");
        return 0;
    }
}
