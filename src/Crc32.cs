using System.IO;

namespace Launcher
{
  /// <summary>
  /// Подсчет контрольной суммы CRC32 файлов игры
  /// </summary>
  internal static class Crc32
  {
    // Таблица остатков для полинома 0xEDB88320
    private static readonly uint[] Table = CreateTable();

    /// <summary>
    /// Создание таблицы остатков
    /// </summary>
    private static uint[] CreateTable()
    {
      uint[] table = new uint[256];
      for (uint i = 0; i < 256; i++)
      {
        uint crc = i;
        for (int j = 0; j < 8; j++)
        {
          crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
        }
        table[i] = crc;
      }
      return table;
    }

    /// <summary>
    /// Подсчет контрольной суммы CRC32 файла
    /// </summary>
    /// <param name="path">Путь к файлу</param>
    /// <returns>Контрольную сумму в виде восьми шестнадцатеричных цифр в верхнем регистре</returns>
    public static string Get(string path)
    {
      uint crc = 0xFFFFFFFF;
      foreach (byte b in File.ReadAllBytes(path))
      {
        crc = Table[(crc ^ b) & 0xFF] ^ (crc >> 8);
      }
      return (crc ^ 0xFFFFFFFF).ToString("X8");
    }
  }
}
