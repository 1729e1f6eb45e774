// Заглушка сервера лаунчера (настоящий сервер здесь недоступен): говорит по протоколу лаунчера
// на 127.0.0.1, порт --port (по умолчанию 1100), и раздает свое зеркало (папку mirror рядом с собой)
// по HTTP на 127.0.0.1, порт на единицу больше. Серверы игры - папки зеркала, их языки - файлы
// в lang/, интерфейсы - файлы в ui/. Файлы .txt отдаются без хэша (проверяются по размеру).
// Параметры: --version (текущая версия лаунчера, по умолчанию 6), --limit (предел аккаунтов, по умолчанию 100).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace LauncherServer
{
  internal class Program
  {
    private static int Version = 6;
    private static int AccountLimit = 100;
    private static string Mirror = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "mirror");
    private static string MirrorUrl;
    // Зарегистрированные аккаунты: логин и пароль
    private static Dictionary<string, string> Accounts = new Dictionary<string, string>();

    // CRC32 из zlib машины
    [DllImport("libz.so.1")]
    private static extern ulong crc32(ulong crc, byte[] buf, uint len);

    /// <summary>
    /// Ответ на запрос лаунчера, поля запроса разделены \x01
    /// </summary>
    private static string Answer(string[] request)
    {
      string login = request.Length > 2 ? request[1] : "";
      string password = request.Length > 2 ? request[2] : "";
      bool authorized = Accounts.ContainsKey(login) && Accounts[login] == password;
      string server = Path.Combine(Mirror, request[request.Length - 1]);
      switch (request[0])
      {
        // Версия и список серверов
        case "0":
          if (Int32.Parse(request[1]) < Version)
            return "1\x01" + MirrorUrl + "launcher";
          return "0\x01" + String.Join("\x02", Directory.GetDirectories(Mirror).OrderBy(d => d).Select(d =>
            Path.GetFileName(d) + "\x03" + List(d, "lang") + "\x03" + List(d, "ui")));
        // Регистрация
        case "1":
          if (Accounts.ContainsKey(login))
            return "1";
          if (Accounts.Count >= AccountLimit)
            return "2";
          Accounts.Add(login, password);
          return "0";
        // Авторизация
        case "2":
          return authorized ? "0" : "1";
        // Список файлов сервера
        case "3":
          if (!Directory.Exists(server))
            return "1\x01\x01";
          return "0\x01" + MirrorUrl + request[1] + "\x01" + String.Join("\x02", Directory.GetFiles(server, "*", SearchOption.AllDirectories).Select(f =>
          {
            byte[] bytes = File.ReadAllBytes(f);
            string hash = f.EndsWith(".txt") ? "" : crc32(0, bytes, (uint)bytes.Length).ToString("X8");
            return f.Substring(server.Length + 1).Replace('\\', '/') + "\x03" + bytes.Length + "\x03" + hash;
          }));
        // Информация для запуска игры
        case "4":
          if (!authorized || !Directory.Exists(server))
            return "1\x01";
          return "0\x01" + Path.GetFileName(Directory.GetFiles(server, "*.exe")[0]) + "\x02+login " + login;
      }
      return "1";
    }

    /// <summary>
    /// Варианты "Default" и имена файлов из папки сервера, разделенные \x04
    /// </summary>
    private static string List(string server, string folder)
    {
      return String.Join("\x04", new[] { "Default" }.Concat(Directory.GetFiles(Path.Combine(server, folder)).OrderBy(f => f).Select(Path.GetFileNameWithoutExtension)));
    }

    /// <summary>
    /// Раздача файлов зеркала по HTTP
    /// </summary>
    private static void MirrorThread(object obj)
    {
      HttpListener http = (HttpListener)obj;
      while (true)
      {
        HttpListenerContext context = http.GetContext();
        string path = Path.Combine(Mirror, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/'));
        Console.WriteLine("GET " + context.Request.Url.AbsolutePath);
        if (File.Exists(path))
        {
          byte[] bytes = File.ReadAllBytes(path);
          context.Response.ContentLength64 = bytes.Length;
          context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }
        else
        {
          context.Response.StatusCode = 404;
        }
        context.Response.Close();
      }
    }

    /// <summary>
    /// Точка входа в заглушку сервера лаунчера
    /// </summary>
    private static void Main(string[] args)
    {
      int port = 1100;
      for (int i = 0; i + 1 < args.Length; i += 2)
      {
        int value = Int32.Parse(args[i + 1]);
        if (args[i] == "--port")
          port = value;
        else if (args[i] == "--version")
          Version = value;
        else if (args[i] == "--limit")
          AccountLimit = value;
      }
      MirrorUrl = "http://127.0.0.1:" + (port + 1) + "/";

      HttpListener http = new HttpListener();
      http.Prefixes.Add(MirrorUrl);
      http.Start();
      Thread thread = new Thread(new ParameterizedThreadStart(MirrorThread));
      thread.IsBackground = true;
      thread.Start(http);

      TcpListener listener = new TcpListener(IPAddress.Loopback, port);
      listener.Start();
      Console.WriteLine("Listening on 127.0.0.1:" + port + ", mirror " + MirrorUrl);

      // Один запрос на соединение: читаем все присланное, отвечаем текстом с \n\n в конце и закрываем
      while (true)
      {
        using (Socket client = listener.AcceptSocket())
        {
          try
          {
            byte[] bytes = new byte[4096];
            int received = client.Receive(bytes);
            while (client.Available > 0)
            {
              received += client.Receive(bytes, received, bytes.Length - received, SocketFlags.None);
            }
            string[] request = Encoding.UTF8.GetString(bytes, 0, received).Split('\x01');
            Console.WriteLine("Request " + String.Join(" ", request));
            client.Send(Encoding.UTF8.GetBytes(Answer(request) + "\n\n"));
          }
          catch (Exception e)
          {
            Console.WriteLine(e.Message);
          }
        }
      }
    }
  }
}
