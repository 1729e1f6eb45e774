using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Launcher
{
  /// <summary>
  /// A single-form launcher. It checks the version, logs in or registers, verifies and downloads
  /// game files, then starts the game. Each server request is "code\x01fields" and each response
  /// ends with "\n\n".
  /// </summary>
  internal class Program
  {
    /// <summary>
    /// Always invoked on the UI thread through FormMain.BeginInvoke with the decoded response.
    /// </summary>
    private delegate void NetworkDelegate(string response);

    private static Form FormMain;
    private static TabControl TabControlMain;
    private static TabPage TabPageLogin;
    private static TabPage TabPageRegistration;
    private static TabPage TabPageSettings;
    private static Label LabelLoginLogin;
    private static TextBox TextBoxLoginLogin;
    private static Label LabelLoginPassword;
    private static TextBox TextBoxLoginPassword;
    private static Label LabelLoginServer;
    private static ComboBox ComboBoxLoginServer;
    private static Label LabelLoginLanguage;
    private static ComboBox ComboBoxLoginLanguage;
    private static Label LabelLoginInterface;
    private static ComboBox ComboBoxLoginInterface;
    private static Button ButtonLoginLogin;
    private static Label LabelRegistrationLogin;
    private static TextBox TextBoxRegistrationLogin;
    private static Label LabelRegistrationPassword;
    private static TextBox TextBoxRegistrationPassword;
    private static Button ButtonRegistrationRegistration;
    private static Label LabelSettingsLanguage;
    private static ComboBox ComboBoxSettingsLanguage;
    private static Label LabelMainStatus;
    private static List<GameServerInfo> GameServers = new List<GameServerInfo>();
    /// <summary>
    /// A parameterless delegate used to cast anonymous methods for Invoke and BeginInvoke.
    /// </summary>
    private delegate void Action();
    /// <summary>
    /// Written by the download thread and read by the progress thread, in bytes.
    /// </summary>
    private static double FullFilesSize = 0;
    private static double CurFilesSize = 0;
    private static string CurDwnlPath = "";
    /// <summary>
    /// Path is relative to the working directory and prefixed with IgProject/&lt;server&gt;/. Size
    /// is the byte count the server declares. An empty Hash means a size-only check.
    /// </summary>
    private struct GameFileInfo
    {
      public string Path;
      public int Size;
      public string Hash;
      public string Url;
    }
    /// <summary>
    /// Languages and Interfaces come in server order and fill the login combo boxes.
    /// </summary>
    private struct GameServerInfo
    {
      public string Name;
      public string[] Languages;
      public string[] Interfaces;
    }

    /// <summary>
    /// Запуск параллельного потока для получения информации с игрового сервера
    /// </summary>
    private static void NetworkThread(Object obj)
    {
      object[] param = (object[])obj;
      string data = (string)param[0];
      NetworkDelegate private_response_func = (NetworkDelegate)param[1];

      // The loop runs until a complete response arrives. It waits one second between attempts and
      // resends the request each time, so the response function is called exactly once and never
      // for a failed attempt.
      while (true)
      {
        // Создаем клиента
        using (TcpClient client = new TcpClient())
        {
          // Пытаемся установить соединение с сервером, иначе сбрасываем клиента и ждем секунду, а затем пробуем еще раз
          try
          {
            client.Connect(Properties.Settings.Default.LauncherServerAddress, Properties.Settings.Default.LauncherServerPort);
          }
          catch (SocketException)
          {
            Thread.Sleep(1000);
            continue;
          }
          Socket client_socket = client.Client;

          // Отправляем запрос на сервер, иначе сбрасываем сокет и клиента и ждем секунду, а затем пробуем еще раз
          try
          {
            client_socket.Send(Encoding.UTF8.GetBytes(data));
          }
          catch (SocketException)
          {
            client_socket.Close();
            Thread.Sleep(1000);
            continue;
          }

          //Переменные для принятия данных
          int recv_bytes = 0;
          string response = "";
          bool failed = false;
          // Все принятые байты: \n\n и символы UTF-8 могут прийти разорванными между двумя приемами
          MemoryStream recv_stream = new MemoryStream();

          // Получаем байты с сервера до тех пор, пока не получим \n\n, иначе сбрасываем сокет и клиента и ждем секунду, а затем пробуем еще раз
          while (true)
          {
            // Each chunk is at most 1000 bytes. A response may span any number of chunks.
            byte[] bytes = new byte[1000];
            int received = 0;

            try
            {
              received = client_socket.Receive(bytes);
            }
            catch (SocketException)
            {
              client_socket.Close();
              failed = true;
              break;
            }
            // Receive returns 0 when the peer closes before sending "\n\n". That counts as a
            // failure, and the whole request is sent again on a new connection.
            if (received < 1)
            {
              client_socket.Close();
              failed = true;
              break;
            }
            recv_bytes += received;
            recv_stream.Write(bytes, 0, received);
            byte[] recv_all = recv_stream.GetBuffer();
            // The terminator is checked against the whole accumulated buffer, so a "\n\n" split
            // across two receives is still found. GetBuffer can return an array longer than the
            // data written, so only recv_bytes marks the valid length. The two newlines are cut
            // off, and decoding happens once at the end so multi-byte UTF-8 characters split
            // between chunks stay intact. Example: receiving "0\n" and then "\n" gives recv_bytes
            // = 3 and the response "0".
            if (recv_bytes >= 2 && recv_all[recv_bytes - 1] == '\n' && recv_all[recv_bytes - 2] == '\n')
            {
              response = Encoding.UTF8.GetString(recv_all, 0, recv_bytes - 2);
              break;
            }
          }

          if (failed)
          {
            Thread.Sleep(1000);
            continue;
          }

          // Закрываем сокет и клиент
          client_socket.Close();

          // Передаем обработку принятого ответа функции вызвавшей сетевое взаимодействие
          FormMain.BeginInvoke(private_response_func, new object[] { response });
          // Leaves the retry loop only after the response has been handed to the UI thread.
          break;
        }
      }
    }

    /// <summary>
    /// Создает параллельный поток для взаимодействия с игровым сервером
    /// </summary>
    /// <param name="data">Данные для отправки на сервер</param>
    /// <param name="responseFunction">Функция, которая будет вызвана через FormMain.BeginInvoke с ответом сервера: responseFunction(string response)</param>
    private static void NetworkRequest(string data, NetworkDelegate responseFunction)
    {
      // A background thread does not keep the process alive, so a request still retrying ends when
      // the form closes.
      Thread thread = new Thread(new ParameterizedThreadStart(NetworkThread));
      // A background thread does not keep the process alive, so a request still retrying ends when
      // the form closes.
      thread.IsBackground = true;
      thread.Start(new object[] { data, responseFunction });
    }

    /// <summary>
    /// Конвертирование количества байтов в строку с размерностью (байты, килобайты, мегабайты, гигабайты), добавляет к строке суффикс "/c" если is_s равно true
    /// </summary>
    /// <param name="b">Количество байтов, которое нужно конвертировать</param>
    /// <param name="is_s">Если true, то к строке будет добавлен суффикс "/c"</param>
    /// <returns>Строку, полученную в результате обработки чисельного значения количества байтов</returns>
    private static string ConvertBytesToText(double b, bool is_s)
    {
      // Специфическая строка указывающая скорость в секунду
      string s = "";
      if (is_s)
      {
        s = "/" + Strings.SecondUnit;
      }
      // Байты
      if (b < 1024)
      {
        // Rounded to two decimals and formatted with the current culture. Example: 1536 gives 1.5
        // with KilobyteUnit, and 1024 gives 1 kilobyte.
        return (Math.Round(b, 2)) + Strings.ByteUnit + s;
      }
      // Килобайты
      if (b < 1024 * 1024)
      {
        return (Math.Round(b / 1024, 2)) + Strings.KilobyteUnit + s;
      }
      // Мегабайты
      if (b < 1024 * 1024 * 1024)
      {
        // 1024 * 1024 * 1024 = 1073741824 still fits in int, so these limits do not overflow.
        return (Math.Round(b / 1024 / 1024, 2)) + Strings.MegabyteUnit + s;
      }
      // Гигабайты
      return (Math.Round(b / 1024 / 1024 / 1024, 2)) + Strings.GigabyteUnit + s;
    }

    /// <summary>
    /// Обработка ответа сервера на запрос получения информации для запуска игры
    /// </summary>
    /// <param name="response"></param>
    private static void NetworkRequestOnStartupResponse(string response)
    {
      // Убираем текст на форме и делаем ее доступной
      LabelMainStatus.Text = "";
      // The form is enabled before parsing so every error path leaves it usable. The success path
      // disables it again.
      TabControlMain.Enabled = true;

      // Разделяем ответ сервера на сегменты
      string[] data = response.Split(new char[] { '\x01' });

      // Если первый сегмент ошибочный
      if (data.Length != 2)
      {
        MessageBox.Show(String.Format(CultureInfo.CurrentCulture, Strings.LauncherServerReturnedIncorrectData, 1), Strings.GettingInformationToLaunchTheGame, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        return;
      }

      // Получаем и сравниваем код результата операции ответа
      string resultCode = data[0];

      // Если код получения информации для запуска игры равен 0
      if (resultCode == "0")
      {
        // Делаем недоступным интерфейс, оповещаем о старте игры и обрабатываем данные для запуска игры
        TabControlMain.Enabled = false;
        LabelMainStatus.Text = Strings.StartingTheGameEllipsis;
        // The payload is "executable\x02arguments". The language and interface options are
        // appended to the arguments segment.
        string[] startupData = data[1].Split(new char[] { '\x02' });

        // Если язык выбран, то устанавливаем его для запуска игры
        if (ComboBoxLoginLanguage.SelectedIndex != -1)
        {
          string language = (string)ComboBoxLoginLanguage.Items[ComboBoxLoginLanguage.SelectedIndex];
          // "Default" means no override, and no option is appended.
          if (language != "Default")
          {
            startupData[1] += " +g_language " + language;
          }
        }
        // Если интерфейс выбран, то устанавливаем его для запуска игры
        if (ComboBoxLoginInterface.SelectedIndex != -1)
        {
          string _interface = (string)ComboBoxLoginInterface.Items[ComboBoxLoginInterface.SelectedIndex];
          if (_interface != "Default")
          {
            startupData[1] += " +ui_theme " + _interface;
          }
        }

        // Настраиваем информация для запуска игры
        ProcessStartInfo startupInfo = new ProcessStartInfo(Path.GetFullPath("IgProject/" + ComboBoxLoginServer.Text + "/" + startupData[0]), startupData[1]);
        // The file is started directly as an executable, with startupData[1] as its command line.
        startupInfo.UseShellExecute = false;

        // Запускаем игру и закрываем лаунчер, если во время старта игры произошла ошибка, выводим ошибку, делаем интерфейс доступным
        try
        {
          Process.Start(startupInfo);
          LabelMainStatus.Text = Strings.TheGameIsRunning;
          // The launcher closes only after Process.Start returns without an exception.
          Application.Exit();
        }
        catch (Win32Exception e)
        {
          LabelMainStatus.Text = "";
          TabControlMain.Enabled = true;

          MessageBox.Show(String.Format(CultureInfo.CurrentCulture, Strings.FailedToStartTheGame, e), Strings.StartingTheGame, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        return;
      }
      MessageBox.Show(String.Format(CultureInfo.CurrentCulture, Strings.UnknownError, resultCode), Strings.GettingInformationToLaunchTheGame, MessageBoxButtons.OK, MessageBoxIcon.Warning);
    }

    /// <summary>
    /// Обработчик удачного завершения скачивания
    /// </summary>
    private static void DownloadingFilesOnEnd()
    {
      // Информируем о том, что скачали все файлы игры и идем за списком скаченных файлов
      LabelMainStatus.Text = Strings.GettingListOfGameFilesEllipsis;
      // Downloaded files are listed and checked again rather than trusted. This cycle repeats
      // until checking finds nothing to download, and only then is startup information requested.
      NetworkRequest(3 + "\x01" + ComboBoxLoginServer.Text, new NetworkDelegate(NetworkRequestOnFilesResponse));
    }

    /// <summary>
    /// Обновление прогресса закачки файлов
    /// </summary>
    private static void UpdateDownloadProgress()
    {
      // Переменные для хранения скорости и процента скачивания
      double CurSpeed, CurPercent;
      // Пока существует поток
      double LastFilesSize = 0;
      while (true)
      {
        // Размер текущего скаченного при запуске
        double size = 0;
        // Если существует файл который мы скачиваем, то записываем количество скаченного байт
        if (File.Exists(CurDwnlPath))
          size = new FileInfo(CurDwnlPath).Length;
        // Общий размер скаченныъ файлов
        double SumFilesSize = CurFilesSize + size;
        // Текущий процент скаченного
        CurPercent = Math.Round(SumFilesSize * 100 / FullFilesSize, 2);
        // Текущая скорость
        CurSpeed = SumFilesSize - LastFilesSize;

        try
        {
          // Обновляем текущий процент и скорость в статус баре интернет подключения
          FormMain.Invoke((Action)delegate
          {
            LabelMainStatus.Text = String.Format(CultureInfo.CurrentCulture, Strings.DownloadingGameFilesProgress, CurPercent, ConvertBytesToText(SumFilesSize, false), ConvertBytesToText(FullFilesSize, false), ConvertBytesToText(CurSpeed, true));
          });
        }
        catch (ObjectDisposedException)
        {}
        LastFilesSize = SumFilesSize;
        Thread.Sleep(1000);
      }
    }

    /// <summary>
    /// Запуск параллельного потока для скачивания файлов
    /// </summary>
    private static void DownloadingFilesThread(Object obj)
    {
      // These static fields are shared with the progress thread, so they are reset before it
      // starts. FullFilesSize is totalled before the thread starts, so the first percentage uses
      // the full total.
      CurFilesSize = 0;
      FullFilesSize = 0;
      CurDwnlPath = "";

      // Объект, который нам передали
      List<GameFileInfo> GameFilesToDownloadList = (List<GameFileInfo>)obj;

      // Получаем общий объем скачиваемых файлов
      foreach (GameFileInfo info in GameFilesToDownloadList)
        FullFilesSize += info.Size;
      
      // Запускаем процесс отслеживания прогресса скачивания
      Thread updatedwnldprogress_thread = new Thread(new ThreadStart(UpdateDownloadProgress));
      // As a background thread it cannot keep the process running after the form closes.
      updatedwnldprogress_thread.IsBackground = true;
      updatedwnldprogress_thread.Start();

      // Перебираем все файлы для скачивания
      for (int i = 0; i < GameFilesToDownloadList.Count; i++)
      {
        // Информация о файле
        GameFileInfo info = GameFilesToDownloadList[i];

        // Информация о каталоге, в который нужно сохранить файл
        DirectoryInfo directory_info = new DirectoryInfo(Path.GetDirectoryName(info.Path));

        // Если каталога не существует, то создаем этот каталог
        if (!directory_info.Exists)
        {
          // Create also makes any missing parent directories.
          directory_info.Create();
        }

        // Бесконечный цикл закачки файла
        while (true)
        {
          // Set before the download starts so the progress thread can measure the partially
          // written file on disk.
          CurDwnlPath = info.Path;

          WebClient file_downloader = new WebClient();
          try
          {
            // Используем учетные данные текущего пользователя
            file_downloader.Credentials = CredentialCache.DefaultNetworkCredentials;
            // Скачиваем файл
            file_downloader.DownloadFile(info.Url, info.Path);

            // Увеличиваем количество скаченных файлов
            CurFilesSize += info.Size;

            // Завершаем закачку файла
            break;
          }
          catch (WebException)
          {
            // Only WebException is retried, once a second and without limit. Any other exception
            // ends the thread without reaching DownloadingFilesOnEnd.
            Thread.Sleep(1000);
            continue;
          }
          finally
          {
            file_downloader.Dispose();
          }
        }
      }

      // Завершаем процесс отслеживания прогресса скачивания
      updatedwnldprogress_thread.Abort();
      // Запускаем обработчик процесса скачивания
      FormMain.BeginInvoke((Action)delegate
      {
        DownloadingFilesOnEnd();
      });
    }

    /// <summary>
    /// Обработчик результата проверки файлов
    /// </summary>
    /// <param name="GameFilesInfoToDownloadList"></param>
    private static void CheckingFilesOnEnd(List<GameFileInfo> GameFilesInfoToDownloadList)
    {
      // Если скачивать файлы не нужно
      if (GameFilesInfoToDownloadList.Count == 0)
      {
        // Информируем о том, что идем за информацией для запуска игры
        LabelMainStatus.Text = Strings.GettingInformationToLaunchTheGameEllipsis;
        // Request code 4 is sent only when every listed file passed the check.
        NetworkRequest(4 + "\x01" + TextBoxLoginLogin.Text + "\x01" + TextBoxLoginPassword.Text + "\x01" + ComboBoxLoginServer.Text, new NetworkDelegate(NetworkRequestOnStartupResponse));
        return;
      }

      // Информируем о том, что начали скачивать файлы
      LabelMainStatus.Text = Strings.DownloadingGameFilesEllipsis;

      Thread thread = new Thread(new ParameterizedThreadStart(DownloadingFilesThread));
      thread.IsBackground = true;
      thread.Start(GameFilesInfoToDownloadList);
    }

    /// <summary>
    /// Запуск параллельного потока для сверки списка файлов
    /// </summary>
    private static void CheckingFilesThread(Object obj)
    {
      // Объект, который нам передали
      List<GameFileInfo> GameFilesInfoList = (List<GameFileInfo>)obj;
      List<GameFileInfo> GameFilesInfoToDownloadList = new List<GameFileInfo>();

      // Сверяем файлы
      for (int i = 0; i < GameFilesInfoList.Count; i++)
      {
        // Обновляем процент сверки файлов
        try
        {
          // Invoke blocks until the UI thread has run the delegate, so the captured i is read
          // before the loop advances. With BeginInvoke the label could show a later or
          // out-of-range counter.
          FormMain.Invoke((Action)delegate
          {
            // The counter is 1-based, for example "3 of 10".
            LabelMainStatus.Text = String.Format(CultureInfo.CurrentCulture, Strings.CheckingGameFilesProgress, i + 1, GameFilesInfoList.Count);
          });
        }
        catch (ObjectDisposedException)
        {}

        // Информация о файле
        GameFileInfo info = GameFilesInfoList[i];

        // Если файла не существует, то нам необходимо его скачать
        if (!File.Exists(info.Path))
        {
          GameFilesInfoToDownloadList.Add(info);
          continue;
        }

        // Если не указан хэш у файла
        if (String.IsNullOrEmpty(info.Hash))
        {
          // Если размер файла не совпадает с ожидаемым
          if (new FileInfo(info.Path).Length != info.Size)
            GameFilesInfoToDownloadList.Add(info);

          continue;
        }

        // Сверяем контрольную сумму CRC32
        if (Crc32.Get(info.Path) != info.Hash)
        {
          GameFilesInfoToDownloadList.Add(info);
          continue;
        }
      }

      // Запускаем обработчик результата проверки файлов
      FormMain.BeginInvoke((Action)delegate
      {
        CheckingFilesOnEnd(GameFilesInfoToDownloadList);
      });
    }

    /// <summary>
    /// Обработка ответа сервера на запрос получения списка доступных для закачки файлов
    /// </summary>
    /// <param name="response"></param>
    private static void NetworkRequestOnFilesResponse(string response)
    {
      // Убираем текст на форме и делаем ее доступной
      LabelMainStatus.Text = "";
      // The form is enabled before parsing so every error path leaves it usable. The success path
      // disables it again.
      TabControlMain.Enabled = true;

      // Разделяем ответ сервера на сегменты
      string[] data = response.Split(new char[] { '\x01' });

      // Если первый сегмент ошибочный
      if (data.Length != 3)
      {
        MessageBox.Show(String.Format(CultureInfo.CurrentCulture, Strings.LauncherServerReturnedIncorrectData, 1), Strings.GettingListOfGameFiles, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        return;
      }

      // Получаем и сравниваем код результата операции ответа
      string resultCode = data[0];
      string mirror_url = data[1];
      string file_list = data[2];

      // Если код получения информации о файлах равен 0
      if (resultCode == "0")
      {
        // Массив информации о файлах игры для закачки
        List<GameFileInfo> GameFilesInfoList = new List<GameFileInfo>();

        // Обрабатываем информацию о файлах игры
        foreach (string file_info in file_list.Split(new char[] { '\x02' }))
        {
          // Получаем информацию о файле
          string[] fileinfo = file_info.Split(new char[] { '\x03' });

          // Обработка размера файла
          int fileinfo_size = 0;
          // Each entry must be "path\x03size\x03hash", with size parsed as Int32. An empty file
          // list splits into one empty entry and is rejected here too.
          if (fileinfo.Length != 3 || !Int32.TryParse(fileinfo[1], out fileinfo_size))
          {
            MessageBox.Show(String.Format(CultureInfo.CurrentCulture, Strings.LauncherServerReturnedIncorrectData, 2), Strings.GettingListOfGameFiles, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
          }

          // Создаем объект с информацией о найденном файле для закачки
          GameFileInfo gamefileinfo = new GameFileInfo();
          // The same relative path from the server forms both the local path under
          // IgProject/<server>/ and the mirror URL.
          gamefileinfo.Path = "IgProject/" + ComboBoxLoginServer.Text + "/" + fileinfo[0];
          gamefileinfo.Size = fileinfo_size;
          gamefileinfo.Hash = fileinfo[2];
          gamefileinfo.Url = mirror_url + "/" + fileinfo[0];

          GameFilesInfoList.Add(gamefileinfo);
        }

        // Делаем недоступным интерфейс, оповещаем о проверке целостности файлов
        TabControlMain.Enabled = false;
        LabelMainStatus.Text = Strings.CheckingGameFilesEllipsis;

        // Создаем поток для сверки
        Thread thread = new Thread(new ParameterizedThreadStart(CheckingFilesThread));
        thread.IsBackground = true;
        thread.Start(GameFilesInfoList);

        return;
      }
      MessageBox.Show(String.Format(CultureInfo.CurrentCulture, Strings.UnknownError, resultCode), Strings.GettingListOfGameFiles, MessageBoxButtons.OK, MessageBoxIcon.Warning);
    }

    /// <summary>
    /// Обработка ответа сервера на запрос авторизации
    /// </summary>
    /// <param name="response"></param>
    private static void NetworkRequestOnAuthorizationResponse(string response)
    {
      // Убираем текст на форме и делаем ее доступной
      LabelMainStatus.Text = "";
      TabControlMain.Enabled = true;

      // Если авторизация прошла успешно, то идем за списком файлов
      if (response == "0")
      {
        // Делаем недоступным интерфейс, оповещаем о том, что прошла авторизация и мы идем за списком файлов
        TabControlMain.Enabled = false;
        LabelMainStatus.Text = Strings.GettingListOfGameFilesEllipsis;

        // Request code 3 carries only the server name. Authorization responses are bare codes with
        // no \x01 segments.
        NetworkRequest(3 + "\x01" + (string)ComboBoxLoginServer.Items[ComboBoxLoginServer.SelectedIndex], new NetworkDelegate(NetworkRequestOnFilesResponse));
      }
      else if (response == "1")
      {
        MessageBox.Show(Strings.AuthorizationInvalidLoginOrPassword, Strings.Authorization, MessageBoxButtons.OK, MessageBoxIcon.Warning);
      }
      else
      {
        MessageBox.Show(String.Format(CultureInfo.CurrentCulture, Strings.UnknownError, response), Strings.Authorization, MessageBoxButtons.OK, MessageBoxIcon.Warning);
      }
    }

    /// <summary>
    /// Обработка ответа сервера на запрос регистрации
    /// </summary>
    /// <param name="response"></param>
    private static void NetworkRequestOnRegistrationResponse(string response)
    {
      // Убираем текст на форме и делаем ее доступной
      LabelMainStatus.Text = "";
      TabControlMain.Enabled = true;

      if (response == "0")
      {
        // Информируем об успешной регистрации
        MessageBox.Show(Strings.RegistrationSuccessful, Strings.Registration, MessageBoxButtons.OK, MessageBoxIcon.Information);
      }
      else if (response == "1")
      {
        // Информируем о том, что логин занят
        MessageBox.Show(Strings.RegistrationLoginIsBusy, Strings.Registration, MessageBoxButtons.OK, MessageBoxIcon.Information);
      }
      else if (response == "2")
      {
        // Информируем о том, что больше нельзя зарегистрировать аккаунт
        MessageBox.Show(Strings.RegistrationLimit, Strings.Registration, MessageBoxButtons.OK, MessageBoxIcon.Warning);
      }
      else
      {
        // Информируем об ошибке регистрации
        MessageBox.Show(String.Format(CultureInfo.CurrentCulture, Strings.UnknownError, response), Strings.Registration, MessageBoxButtons.OK, MessageBoxIcon.Warning);
      }
    }

    /// <summary>
    /// Обработка ответа сервера на запрос версии и списка серверов
    /// </summary>
    /// <param name="response"></param>
    private static void NetworkRequestOnVersionAndServersResponse(string response)
    {
      // Разделяем ответ сервера на сегменты
      string[] data = response.Split(new char[] { '\x01' });

      // Если первый сегмент ошибочный, то сообщаем об этом
      if (data.Length != 2)
      {
        MessageBox.Show(String.Format(CultureInfo.CurrentCulture, Strings.LauncherServerReturnedIncorrectData, 1), Strings.GettingInformationAboutVersionAndServers, MessageBoxButtons.OK, MessageBoxIcon.Information);
        Application.Exit();
        return;
      }

      // Получаем и сравниваем код результата операции ответа
      string resultCode = data[0];
      string response_data = data[1];

      // Если версия устарела это сообщаем об этом
      if (resultCode == "1")
      {
        // With code "1", the payload is not a server list. It is passed to Process.Start when the
        // user agrees.
        if (MessageBox.Show(Strings.LauncherVersionOutdated, Strings.GettingInformationAboutVersionAndServers, MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
        {
          Process.Start(response_data);
        }
        Application.Exit();
        return;
      }

      // Получаем серверы
      GameServers.Clear();
      // Servers are separated by \x02, fields by \x03, and language and interface entries by \x04.
      // A single malformed server closes the launcher.
      foreach (string server_data in response_data.Split(new char[] { '\x02' }))
      {
        // Каждый сервер, в случае ошибки выводим сообщение
        string[] server_data_current = server_data.Split(new char[] { '\x03' });
        if (server_data_current.Length != 3)
        {
          MessageBox.Show(String.Format(CultureInfo.CurrentCulture, Strings.LauncherServerReturnedIncorrectData, 2), Strings.GettingInformationAboutVersionAndServers, MessageBoxButtons.OK, MessageBoxIcon.Information);
          Application.Exit();
          return;
        }

        GameServerInfo gameServerInfo = new GameServerInfo();
        gameServerInfo.Name = server_data_current[0];
        gameServerInfo.Languages = server_data_current[1].Split(new char[] { '\x04' });
        gameServerInfo.Interfaces = server_data_current[2].Split(new char[] { '\x04' });

        GameServers.Add(gameServerInfo);
      }

      // Выводим сервера
      ComboBoxLoginServer.SelectedIndex = -1;
      ComboBoxLoginServer.Items.Clear();
      for (int i = 0; i < GameServers.Count; i++)
      {
        ComboBoxLoginServer.Items.Add(GameServers[i].Name);
      }

      // Выбираем последний сервер, на который входил игрок или первый сервер, который пришел к нам
      int serverindex = ComboBoxLoginServer.Items.IndexOf(Properties.Settings.Default.Server);
      if (serverindex != -1)
      {
        ComboBoxLoginServer.SelectedIndex = serverindex;
      }
      else if (ComboBoxLoginServer.Items.Count > 0)
      {
        ComboBoxLoginServer.SelectedIndex = 0;
      }

      // Убираем текст на форме и делаем ее доступной
      LabelMainStatus.Text = "";
      TabControlMain.Enabled = true;
    }

    ///////////////////////////////////////////////////// Обработчики событий Win формы //////////////////////////////////////////////////////
    #region TextBoxLoginLogin_TextChanged
    private static void TextBoxLoginLogin_TextChanged(object sender, EventArgs e)
    {
      // Saved on every keystroke, including the assignment made in Main at startup.
      Properties.Settings.Default.Login = TextBoxLoginLogin.Text;
      Properties.Settings.Default.Save();
      // Both fields need at least 4 characters; MaxLength caps them at 32.
      if (TextBoxLoginLogin.Text.Length < 4 || TextBoxLoginPassword.Text.Length < 4)
      {
        ButtonLoginLogin.Enabled = false;
        return;
      }
      ButtonLoginLogin.Enabled = true;
    }
    #endregion

    #region TextBoxLoginPassword_TextChanged
    private static void TextBoxLoginPassword_TextChanged(object sender, EventArgs e)
    {
      // Пароль хранится в настройках зашифрованным для текущего пользователя
      Properties.Settings.Default.Password = Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(TextBoxLoginPassword.Text), null, DataProtectionScope.CurrentUser));
      Properties.Settings.Default.Save();
      if (TextBoxLoginLogin.Text.Length < 4 || TextBoxLoginPassword.Text.Length < 4)
      {
        ButtonLoginLogin.Enabled = false;
        return;
      }
      ButtonLoginLogin.Enabled = true;
    }
    #endregion

    #region ComboBoxLoginServer_SelectedIndexChanged
    private static void ComboBoxLoginServer_SelectedIndexChanged(object sender, EventArgs e)
    {
      // Сохраняем последний выбранный сервер
      if (ComboBoxLoginServer.SelectedIndex == -1)
        return;
      // This saved name is matched again when the server list arrives at the next start.
      Properties.Settings.Default.Server = (string)ComboBoxLoginServer.Items[ComboBoxLoginServer.SelectedIndex];
      Properties.Settings.Default.Save();

      // Получаем информацию о выбранном сервере
      GameServerInfo info = GameServers[ComboBoxLoginServer.SelectedIndex];

      // Clearing the selection first fires the language and interface handlers with -1, and they
      // return without saving. The selections made below then save their values. If the saved
      // language or interface is missing for this server, index 0 is saved in its place.
      ComboBoxLoginLanguage.SelectedIndex = -1;
      ComboBoxLoginLanguage.Items.Clear();
      ComboBoxLoginInterface.SelectedIndex = -1;
      ComboBoxLoginInterface.Items.Clear();

      // Выводим информацию об языках и интерфейсах выбранного сервера
      for (int i = 0; i < info.Languages.Length; i++)
      {
        ComboBoxLoginLanguage.Items.Add(info.Languages[i]);
      }
      for (int i = 0; i < info.Interfaces.Length; i++)
      {
        ComboBoxLoginInterface.Items.Add(info.Interfaces[i]);
      }

      // Выбираем последний язык, который использовал игрок или первый язык, который доступен в списке
      int languageindex = ComboBoxLoginLanguage.Items.IndexOf(Properties.Settings.Default.Language);
      if (languageindex != -1)
      {
        ComboBoxLoginLanguage.SelectedIndex = languageindex;
      }
      else if (ComboBoxLoginLanguage.Items.Count > 0)
      {
        ComboBoxLoginLanguage.SelectedIndex = 0;
      }

      // Выбираем последний интерфейс, который использовал игрок или первый интерфейс, который доступен в списке
      int interfaceindex = ComboBoxLoginInterface.Items.IndexOf(Properties.Settings.Default.Interface);
      if (interfaceindex != -1)
      {
        ComboBoxLoginInterface.SelectedIndex = interfaceindex;
      }
      else if (ComboBoxLoginInterface.Items.Count > 0)
      {
        ComboBoxLoginInterface.SelectedIndex = 0;
      }
    }
    #endregion

    #region ComboBoxLoginLanguage_SelectedIndexChanged
    private static void ComboBoxLoginLanguage_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (ComboBoxLoginLanguage.SelectedIndex == -1)
        return;
      Properties.Settings.Default.Language = (string)ComboBoxLoginLanguage.Items[ComboBoxLoginLanguage.SelectedIndex];
      Properties.Settings.Default.Save();
    }
    #endregion

    #region ComboBoxLoginInterface_SelectedIndexChanged
    private static void ComboBoxLoginInterface_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (ComboBoxLoginInterface.SelectedIndex == -1)
        return;
      Properties.Settings.Default.Interface = (string)ComboBoxLoginInterface.Items[ComboBoxLoginInterface.SelectedIndex];
      Properties.Settings.Default.Save();
    }
    #endregion

    #region ButtonLoginLogin_MouseClick
    private static void ButtonLoginLogin_MouseClick(object sender, MouseEventArgs e)
    {
      // Если сервер не выбран, то сообщаем об этом
      if (ComboBoxLoginServer.SelectedIndex == -1)
      {
        MessageBox.Show(Strings.GameServerNotSelected, Strings.Authorization, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        return;
      }

      // Делаем недоступным интерфейс, оповещаем об авторизации
      TabControlMain.Enabled = false;
      LabelMainStatus.Text = Strings.AuthorizationEllipsis;

      // Request code 2 sends login and password as "\x01"-separated fields.
      NetworkRequest(2 + "\x01" + TextBoxLoginLogin.Text + "\x01" + TextBoxLoginPassword.Text, new NetworkDelegate(NetworkRequestOnAuthorizationResponse));
    }
    #endregion

    #region TextBoxRegistrationLogin_TextChanged
    private static void TextBoxRegistrationLogin_TextChanged(object sender, EventArgs e)
    {
      if (TextBoxRegistrationLogin.Text.Length < 4 || TextBoxRegistrationPassword.Text.Length < 4)
      {
        ButtonRegistrationRegistration.Enabled = false;
        return;
      }
      ButtonRegistrationRegistration.Enabled = true;
    }
    #endregion

    #region TextBoxRegistrationPassword_TextChanged
    private static void TextBoxRegistrationPassword_TextChanged(object sender, EventArgs e)
    {
      if (TextBoxRegistrationLogin.Text.Length < 4 || TextBoxRegistrationPassword.Text.Length < 4)
      {
        ButtonRegistrationRegistration.Enabled = false;
        return;
      }
      ButtonRegistrationRegistration.Enabled = true;
    }
    #endregion

    #region ButtonRegistrationRegistration_MouseClick
    private static void ButtonRegistrationRegistration_MouseClick(object sender, MouseEventArgs e)
    {
      // Делаем недоступным интерфейс, оповещаем об регистрации
      TabControlMain.Enabled = false;
      LabelMainStatus.Text = Strings.RegistrationEllipsis;
      // Request code 1 uses the same layout as authorization.
      NetworkRequest(1 + "\x01" + TextBoxRegistrationLogin.Text + "\x01" + TextBoxRegistrationPassword.Text, new NetworkDelegate(NetworkRequestOnRegistrationResponse));
    }
    #endregion

    #region ComboBoxSettingsLanguage_SelectedIndexChanged
    private static void ComboBoxSettingsLanguage_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (ComboBoxSettingsLanguage.SelectedIndex == -1)
        return;
      // SelectedValue is the culture Name because ValueMember is "Name". It takes effect only at
      // the next start, since the culture is applied in Main.
      Properties.Settings.Default.LauncherLanguage = ComboBoxSettingsLanguage.SelectedValue.ToString();
      Properties.Settings.Default.Save();
    }
    #endregion
    /////////////////////////////////////////////////// Конец событий Win формы //////////////////////////////////////////////////////////////

    /// <summary>
    /// Точка входа в приложение
    /// </summary>
    [STAThread]
    private static void Main()
    {
      // Устанавливаем язык лаунчера (если у пользователя нету сохранений или указанного языка, или произошла ошибка, то будет использован язык системы)
      try
      {
        // This runs before any control is built, so every Strings lookup below uses the chosen
        // culture.
        if (!String.IsNullOrEmpty(Properties.Settings.Default.LauncherLanguage))
        {
          Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo(Properties.Settings.Default.LauncherLanguage);
          Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(Properties.Settings.Default.LauncherLanguage);
        }
      }
      catch
      { }

      ///////////////////////////////////////Создание формы и всех элементов формы /////////////////////////////////
      FormMain = new Form();
      FormMain.Size = new Size(400, 300);
      FormMain.FormBorderStyle = FormBorderStyle.FixedSingle;
      FormMain.MaximizeBox = false;
      FormMain.StartPosition = FormStartPosition.CenterScreen;
      FormMain.Text = Strings.Project;

      TabControlMain = new TabControl();
      TabControlMain.Size = new Size(395, 250);
      FormMain.Controls.Add(TabControlMain);

      TabPageLogin = new TabPage();
      TabPageLogin.Text = Strings.Authorization;
      TabControlMain.Controls.Add(TabPageLogin);

      TabPageRegistration = new TabPage();
      TabPageRegistration.Text = Strings.Registration;
      TabControlMain.Controls.Add(TabPageRegistration);

      TabPageSettings = new TabPage();
      TabPageSettings.Text = Strings.Settings;
      TabControlMain.Controls.Add(TabPageSettings);

      LabelLoginLogin = new Label();
      LabelLoginLogin.Location = new Point(25, 20);
      LabelLoginLogin.Size = new Size(70, 20);
      LabelLoginLogin.Text = Strings.LoginColon;
      LabelLoginLogin.TextAlign = ContentAlignment.MiddleLeft;
      TabPageLogin.Controls.Add(LabelLoginLogin);

      TextBoxLoginLogin = new TextBox();
      TextBoxLoginLogin.Location = new Point(95, 20);
      TextBoxLoginLogin.Size = new Size(250, 0);
      TextBoxLoginLogin.MaxLength = 32;
      TextBoxLoginLogin.TextChanged +=
          new EventHandler(TextBoxLoginLogin_TextChanged);
      TabPageLogin.Controls.Add(TextBoxLoginLogin);

      LabelLoginPassword = new Label();
      LabelLoginPassword.Location = new Point(25, 50);
      LabelLoginPassword.Size = new Size(70, 20);
      LabelLoginPassword.Text = Strings.PasswordColon;
      LabelLoginPassword.TextAlign = ContentAlignment.MiddleLeft;
      TabPageLogin.Controls.Add(LabelLoginPassword);

      TextBoxLoginPassword = new TextBox();
      TextBoxLoginPassword.Location = new Point(95, 50);
      TextBoxLoginPassword.Size = new Size(250, 0);
      TextBoxLoginPassword.MaxLength = 32;
      TextBoxLoginPassword.PasswordChar = '*';
      TextBoxLoginPassword.TextChanged +=
          new EventHandler(TextBoxLoginPassword_TextChanged);
      TabPageLogin.Controls.Add(TextBoxLoginPassword);

      LabelLoginServer = new Label();
      LabelLoginServer.Location = new Point(25, 80);
      LabelLoginServer.Size = new Size(70, 20);
      LabelLoginServer.Text = Strings.ServerColon;
      LabelLoginServer.TextAlign = ContentAlignment.MiddleLeft;
      TabPageLogin.Controls.Add(LabelLoginServer);

      ComboBoxLoginServer = new ComboBox();
      ComboBoxLoginServer.Location = new Point(95, 80);
      ComboBoxLoginServer.Size = new Size(250, 0);
      // With DropDownList, Text always equals the selected item, which the file paths rely on.
      ComboBoxLoginServer.DropDownStyle = ComboBoxStyle.DropDownList;
      ComboBoxLoginServer.SelectedIndexChanged +=
          new EventHandler(ComboBoxLoginServer_SelectedIndexChanged);
      TabPageLogin.Controls.Add(ComboBoxLoginServer);

      LabelLoginLanguage = new Label();
      LabelLoginLanguage.Location = new Point(25, 110);
      LabelLoginLanguage.Size = new Size(70, 20);
      LabelLoginLanguage.Text = Strings.LanguageColon;
      LabelLoginLanguage.TextAlign = ContentAlignment.MiddleLeft;
      TabPageLogin.Controls.Add(LabelLoginLanguage);

      ComboBoxLoginLanguage = new ComboBox();
      ComboBoxLoginLanguage.Location = new Point(95, 110);
      ComboBoxLoginLanguage.Size = new Size(250, 0);
      ComboBoxLoginLanguage.DropDownStyle = ComboBoxStyle.DropDownList;
      ComboBoxLoginLanguage.SelectedIndexChanged +=
          new EventHandler(ComboBoxLoginLanguage_SelectedIndexChanged);
      TabPageLogin.Controls.Add(ComboBoxLoginLanguage);

      LabelLoginInterface = new Label();
      LabelLoginInterface.Location = new Point(25, 140);
      LabelLoginInterface.Size = new Size(70, 20);
      LabelLoginInterface.Text = Strings.InterfaceColon;
      LabelLoginInterface.TextAlign = ContentAlignment.MiddleLeft;
      TabPageLogin.Controls.Add(LabelLoginInterface);

      ComboBoxLoginInterface = new ComboBox();
      ComboBoxLoginInterface.Location = new Point(95, 140);
      ComboBoxLoginInterface.Size = new Size(250, 0);
      ComboBoxLoginInterface.DropDownStyle = ComboBoxStyle.DropDownList;
      ComboBoxLoginInterface.SelectedIndexChanged +=
          new EventHandler(ComboBoxLoginInterface_SelectedIndexChanged);
      TabPageLogin.Controls.Add(ComboBoxLoginInterface);

      ButtonLoginLogin = new Button();
      ButtonLoginLogin.Location = new Point(95, 170);
      ButtonLoginLogin.Size = new Size(250, 20);
      ButtonLoginLogin.Text = Strings.Login;
      // It stays disabled until both login fields hold at least 4 characters.
      ButtonLoginLogin.Enabled = false;
      ButtonLoginLogin.MouseClick +=
          new MouseEventHandler(ButtonLoginLogin_MouseClick);
      TabPageLogin.Controls.Add(ButtonLoginLogin);

      LabelRegistrationLogin = new Label();
      LabelRegistrationLogin.Location = new Point(25, 20);
      LabelRegistrationLogin.Size = new Size(70, 20);
      LabelRegistrationLogin.Text = Strings.LoginColon;
      LabelRegistrationLogin.TextAlign = ContentAlignment.MiddleLeft;
      TabPageRegistration.Controls.Add(LabelRegistrationLogin);

      TextBoxRegistrationLogin = new TextBox();
      TextBoxRegistrationLogin.Location = new Point(95, 20);
      TextBoxRegistrationLogin.Size = new Size(250, 0);
      TextBoxRegistrationLogin.MaxLength = 32;
      TextBoxRegistrationLogin.TextChanged +=
          new EventHandler(TextBoxRegistrationLogin_TextChanged);
      TabPageRegistration.Controls.Add(TextBoxRegistrationLogin);

      LabelRegistrationPassword = new Label();
      LabelRegistrationPassword.Location = new Point(25, 50);
      LabelRegistrationPassword.Size = new Size(70, 20);
      LabelRegistrationPassword.Text = Strings.PasswordColon;
      LabelRegistrationPassword.TextAlign = ContentAlignment.MiddleLeft;
      TabPageRegistration.Controls.Add(LabelRegistrationPassword);

      TextBoxRegistrationPassword = new TextBox();
      TextBoxRegistrationPassword.Location = new Point(95, 50);
      TextBoxRegistrationPassword.Size = new Size(250, 0);
      TextBoxRegistrationPassword.MaxLength = 32;
      TextBoxRegistrationPassword.PasswordChar = '*';
      TextBoxRegistrationPassword.TextChanged +=
          new EventHandler(TextBoxRegistrationPassword_TextChanged);
      TabPageRegistration.Controls.Add(TextBoxRegistrationPassword);

      ButtonRegistrationRegistration = new Button();
      ButtonRegistrationRegistration.Location = new Point(95, 170);
      ButtonRegistrationRegistration.Size = new Size(250, 20);
      ButtonRegistrationRegistration.Text = Strings.Register;
      // It stays disabled until both registration fields hold at least 4 characters.
      ButtonRegistrationRegistration.Enabled = false;
      ButtonRegistrationRegistration.MouseClick +=
          new MouseEventHandler(ButtonRegistrationRegistration_MouseClick);
      TabPageRegistration.Controls.Add(ButtonRegistrationRegistration);

      LabelSettingsLanguage = new Label();
      LabelSettingsLanguage.Location = new Point(25, 20);
      LabelSettingsLanguage.Size = new Size(70, 20);
      LabelSettingsLanguage.Text = Strings.LanguageColon;
      LabelSettingsLanguage.TextAlign = ContentAlignment.MiddleLeft;
      TabPageSettings.Controls.Add(LabelSettingsLanguage);

      ComboBoxSettingsLanguage = new ComboBox();
      ComboBoxSettingsLanguage.Location = new Point(95, 20);
      ComboBoxSettingsLanguage.Size = new Size(250, 0);
      ComboBoxSettingsLanguage.DropDownStyle = ComboBoxStyle.DropDownList;
      ComboBoxSettingsLanguage.SelectedIndexChanged +=
          new EventHandler(ComboBoxSettingsLanguage_SelectedIndexChanged);
      TabPageSettings.Controls.Add(ComboBoxSettingsLanguage);

      LabelMainStatus = new Label();
      // This sits below the tab control, which is 250 pixels tall.
      LabelMainStatus.Location = new Point(0, 250);
      LabelMainStatus.Size = new Size(380, 20);
      LabelMainStatus.Text = "";
      LabelMainStatus.TextAlign = ContentAlignment.MiddleCenter;
      FormMain.Controls.Add(LabelMainStatus);

      // Only Russian is offered. The list shows NativeName and stores Name.
      ComboBoxSettingsLanguage.DataSource = new CultureInfo[]
        {
          CultureInfo.GetCultureInfo("ru-RU")
        };
      ComboBoxSettingsLanguage.DisplayMember = "NativeName";
      ComboBoxSettingsLanguage.ValueMember = "Name";
      // Selects the entry matching the culture chosen at startup.
      ComboBoxSettingsLanguage.SelectedValue =
        Thread.CurrentThread.CurrentCulture.Name;

      // This assignment fires TextBoxLoginLogin_TextChanged, which saves the login and updates the
      // login button. The password is applied next, and the button is enabled only when both
      // fields reach 4 characters.
      TextBoxLoginLogin.Text = Properties.Settings.Default.Login;
      // Пароль в настройках зашифрован; пустой или сохраненный прежде в открытом виде берется как есть и при этом шифруется
      try
      {
        TextBoxLoginPassword.Text = Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(Properties.Settings.Default.Password), null, DataProtectionScope.CurrentUser));
      }
      catch (Exception e) when (e is FormatException || e is CryptographicException)
      {
        TextBoxLoginPassword.Text = Properties.Settings.Default.Password;
      }

      ///////////////////// Конец создания формы и всех элементов формы /////////////////////

      // Индикация процесса обнаружения обновлений и получения информации
      LabelMainStatus.Text = Strings.GettingInformationAboutVersionAndServersEllipsis;
      TabControlMain.Enabled = false;

      // Создаем окно формы до запроса: ответ сервера передается форме через BeginInvoke
      IntPtr FormMainHandle = FormMain.Handle;

      // Передаем запрос на проверку обновлений и получение списка серверов
      NetworkRequest(0 + "\x01" + "6", new NetworkDelegate(NetworkRequestOnVersionAndServersResponse));

      // Запускаем приложения с формой
      Application.Run(FormMain);
    }
  }
}
