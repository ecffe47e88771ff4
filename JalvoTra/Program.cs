namespace JalvoTra
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            // Run blocks until the game exits, then disposal frees its resources.
            using (JalvoTraGame game = new JalvoTraGame())
            {
                game.Run();
            }
        }
    }
}
