// Заглушка игры (сама игра здесь недоступна): записывает полученную командную строку
// в файл command_line.txt рядом с собой и завершается.
using System;
using System.IO;

namespace Game
{
  internal class Program
  {
    /// <summary>
    /// Точка входа в заглушку игры
    /// </summary>
    private static void Main(string[] args)
    {
      File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "command_line.txt"), String.Join(" ", args));
    }
  }
}
