namespace FullVirusPanic
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            // using disposes of the game and its graphics resources when Run returns.
            using (VirusAttackGame game = new VirusAttackGame())
            {
                game.Run();
            }
        }
    }
}
