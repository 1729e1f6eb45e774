/*
 * Drives the launcher end to end on one machine. Each test runs Launcher.Program.Main on its own
 * STA thread and reads Program's private static fields (the main form and its controls) by
 * reflection. Every control access goes through Ui onto the form's thread. Most tests start the
 * stub server under mono on Port; a few take the server's role with a raw TcpListener. The
 * constructor gives each test a fresh temp working directory and default settings, and Dispose
 * closes the form and kills the server. Outcomes are checked against the server's stdout log,
 * files under IgProject/ and the launcher's own resource strings.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Launcher.Tests
{
  /// <summary>
  /// Задачи лаунчера: Program.Main в своем STA потоке, закрытые поля Program через отражение,
  /// сервер лаунчера - заглушка из stubs/LauncherServer на 127.0.0.1
  /// </summary>
  public class LauncherTests : IDisposable
  {
    /// <summary>
    /// The stub serves its HTTP mirror on Port + 1, so 21100 and 21101 must both be free.
    /// </summary>
    private const int Port = 21100;
    private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Static;
    private static readonly Assembly LauncherAssembly = Assembly.Load("Launcher");
    private static readonly Type Program = LauncherAssembly.GetType("Launcher.Program");
    /// <summary>
    /// This is the launcher's own Settings.Default instance, so values written here are what Main
    /// reads.
    /// </summary>
    private static readonly ApplicationSettingsBase Settings = (ApplicationSettingsBase)LauncherAssembly.GetType("Launcher.Properties.Settings").GetProperty("Default").GetValue(null);
    private static readonly ResourceManager Strings = new ResourceManager("Launcher.Strings", LauncherAssembly);
    /// <summary>
    /// The path comes from an AssemblyMetadata entry keyed "LauncherServer"; First throws if the
    /// entry is absent.
    /// </summary>
    private static readonly string ServerPath = typeof(LauncherTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "LauncherServer").Value;
    /// <summary>
    /// The files under this folder are the ones that update tests expect to end up in
    /// IgProject/Alpha.
    /// </summary>
    private static readonly string Mirror = Path.Combine(Path.GetDirectoryName(ServerPath), "mirror", "Alpha");
    /// <summary>
    /// The stdout callback fills this list on another thread, so both the writer and Log lock it.
    /// </summary>
    private readonly List<string> ServerLog = new List<string>();
    private Process Server;
    private Thread MainThread;

    public LauncherTests()
    {
      // Каждый тест в своей папке (IgProject/ создается в текущей) и с пустыми настройками
      string folder = Path.Combine(Path.GetTempPath(), "launcher-tests", Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(folder);
      // The working directory is process-wide; relative paths such as IgProject/... in the tests
      // resolve against it.
      Directory.SetCurrentDirectory(folder);
      // Reset drops any login, password or choices saved by an earlier test.
      Settings.Reset();
    }

    public void Dispose()
    {
      // Several tests wait for Main to return first, so the form is closed only if the thread
      // still runs.
      if (MainThread != null && MainThread.IsAlive)
      {
        Ui(() => Form.Close());
        MainThread.Join(10000);
      }
      if (Server != null)
      {
        Server.Kill();
        // Waiting for exit frees Port before the next test starts its own server.
        Server.WaitForExit();
      }
    }

    private void StartServer(string options = "")
    {
      Server = Process.Start(new ProcessStartInfo("mono", "\"" + ServerPath + "\" --port " + Port + " " + options) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
      Server.OutputDataReceived += (sender, e) => { lock (ServerLog) ServerLog.Add(e.Data ?? ""); };
      Server.BeginOutputReadLine();
      // The stub prints "Listening" only after both listeners are started, so the launcher's first
      // connection cannot be refused.
      WaitFor(() => Log("Listening").Length == 1);
    }

    private string[] Log(string prefix)
    {
      lock (ServerLog)
        return ServerLog.Where(line => line.StartsWith(prefix)).ToArray();
    }

    /// <summary>
    /// Запуск лаунчера так, как его запускает пользователь, с адресом сервера на этой машине
    /// </summary>
    private void StartLauncher()
    {
      // The generated properties for these two keys are read-only, but the settings indexer can
      // still overwrite them in memory.
      Settings["LauncherServerAddress"] = "127.0.0.1";
      Settings["LauncherServerPort"] = Port;
      // Program's static fields survive from earlier tests, so the wait below compares against the
      // old form to avoid catching a closed one.
      object previous = Field("FormMain");
      // Main is invoked with no arguments, so it must be a parameterless private static method;
      // WinForms needs the STA state set before Start.
      MainThread = new Thread(() => Program.GetMethod("Main", Private).Invoke(null, null));
      MainThread.SetApartmentState(ApartmentState.STA);
      MainThread.Start();
      // Form.Invoke throws until the handle exists, so every later Ui call depends on this wait.
      WaitFor(() => Field("FormMain") != previous && Form.IsHandleCreated);
    }

    private void Restart()
    {
      Ui(() => Form.Close());
      Assert.True(MainThread.Join(10000));
      // Reload rereads the saved values, so the restarted launcher sees what was persisted and not
      // what stayed in memory.
      Settings.Reload();
      StartLauncher();
    }

    private static object Field(string name)
    {
      return Program.GetField(name, Private).GetValue(null);
    }

    private static Form Form
    {
      get { return (Form)Field("FormMain"); }
    }

    private static T Control<T>(string name)
    {
      return (T)Field(name);
    }

    private static T Ui<T>(Func<T> function)
    {
      // Invoke runs the delegate synchronously on the form's thread and returns its result as
      // object.
      return (T)Form.Invoke(function);
    }

    private static void Ui(Action action)
    {
      Form.Invoke(action);
    }

    private static void WaitFor(Func<bool> condition)
    {
      Stopwatch watch = Stopwatch.StartNew();
      while (!condition())
      {
        // The condition is polled every 100 ms; after 30 s the assertion fails the test with
        // "timed out".
        Assert.True(watch.Elapsed < TimeSpan.FromSeconds(30), "timed out");
        Thread.Sleep(100);
      }
    }

    private static void WaitForServers()
    {
      // The tests take an enabled main tab control as the sign that the server list has arrived.
      WaitFor(() => Ui(() => Control<TabControl>("TabControlMain").Enabled));
    }

    private static void Type(string textBox, string text)
    {
      Ui(() => Control<TextBox>(textBox).Text = text);
    }

    private static string Selected(string comboBox)
    {
      return Ui(() => Control<ComboBox>(comboBox).Text);
    }

    private static object[] Items(string comboBox)
    {
      return Ui(() => Control<ComboBox>(comboBox).Items.Cast<object>().ToArray());
    }

    /// <summary>
    /// Щелчок мышью по доступной кнопке; не ждет обработчика, он может показать сообщение
    /// </summary>
    private static void Click(string button)
    {
      Button control = Control<Button>(button);
      // A disabled button cannot be clicked by a user, so clicking one is treated as a test
      // failure.
      Assert.True(Ui(() => control.Enabled));
      // BeginInvoke lets the handler run later; a synchronous Invoke would block for as long as
      // the handler's modal message box stays open.
      Form.BeginInvoke((Action)(() => typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) })));
    }

    /// <summary>
    /// Ждет сообщение лаунчера, отвечает на него кнопкой answer и возвращает его текст
    /// </summary>
    private static string Message(DialogResult answer = DialogResult.OK)
    {
      Form box = null;
      // The box is found among open forms by its type name, which works for whichever message box
      // the launcher opens.
      WaitFor(() => (box = Ui(() => Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.GetType().Name == "MessageBoxForm"))) != null);
      // Setting DialogResult on the modal box closes it and hands answer back to the launcher's
      // call.
      Ui(() => box.DialogResult = answer);
      return (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
    }

    private static string Text(string name, params object[] args)
    {
      // Expected texts come from the launcher's resources, so translated wording does not break
      // assertions.
      return String.Format(Strings.GetString(name), args);
    }

    private static void Register()
    {
      Type("TextBoxRegistrationLogin", "user");
      Type("TextBoxRegistrationPassword", "pass");
      Click("ButtonRegistrationRegistration");
      // These credentials are the ones LogIn("pass") later uses.
      Assert.Equal(Text("RegistrationSuccessful"), Message());
    }

    private static void LogIn(string password)
    {
      Type("TextBoxLoginLogin", "user");
      Type("TextBoxLoginPassword", password);
      Click("ButtonLoginLogin");
    }

    [Fact]
    public void StartListsTheServersAndChoosesTheFirst()
    {
      StartServer();
      StartLauncher();
      WaitForServers();
      // The stub lists mirror folders sorted by name.
      Assert.Equal(new object[] { "Alpha", "Beta" }, Items("ComboBoxLoginServer"));
      Assert.Equal("Alpha", Selected("ComboBoxLoginServer"));
      Assert.Equal("", Ui(() => Control<Label>("LabelMainStatus").Text));
    }

    [Fact]
    public void StartWithAnOutdatedVersionOffersTheDownloadAndExits()
    {
      // With --version 7 the stub answers "1" plus a download URL to any launcher reporting a
      // lower version.
      StartServer("--version 7");
      StartLauncher();
      // Answering No must still end Main.
      Assert.Equal(Text("LauncherVersionOutdated"), Message(DialogResult.No));
      Assert.True(MainThread.Join(10000));
    }

    [Fact]
    public void StartWithAMalformedAnswerShowsItAndExits()
    {
      // The test plays the server itself, so no stub process is started.
      TcpListener listener = new TcpListener(IPAddress.Loopback, Port);
      listener.Start();
      StartLauncher();
      using (Socket client = listener.AcceptSocket())
      {
        // The launcher's request is read before replying, as the stub does.
        client.Receive(new byte[100]);
        client.Send(Encoding.UTF8.GetBytes("garbage\n\n"));
      }
      listener.Stop();
      Assert.Equal(Text("LauncherServerReturnedIncorrectData", 1), Message());
      Assert.True(MainThread.Join(10000));
    }

    [Fact]
    public void StartReadsAnAnswerThatComesInParts()
    {
      // Ответ приходит тремя кусками: первый рвет символ UTF-8 имени сервера, последний - второй \n из \n\n
      TcpListener listener = new TcpListener(IPAddress.Loopback, Port);
      listener.Start();
      StartLauncher();
      byte[] answer = Encoding.UTF8.GetBytes("0\u0001Альфа\u0003Default\u0003Default\n\n");
      using (Socket client = listener.AcceptSocket())
      {
        client.Receive(new byte[100]);
        client.Send(answer, 0, 3, SocketFlags.None);
        // The pauses make each piece arrive as a separate read, so the launcher must buffer bytes
        // until \n\n before decoding.
        Thread.Sleep(200);
        client.Send(answer, 3, answer.Length - 4, SocketFlags.None);
        Thread.Sleep(200);
        client.Send(answer, answer.Length - 1, 1, SocketFlags.None);
      }
      listener.Stop();
      WaitForServers();
      Assert.Equal(new object[] { "Альфа" }, Items("ComboBoxLoginServer"));
    }

    [Fact]
    public void RegisterSucceedsThenTheLoginIsTakenThenTheLimitIsReached()
    {
      // With a limit of 1, the stub answers "2" once one account exists.
      StartServer("--limit 1");
      StartLauncher();
      WaitForServers();
      Type("TextBoxRegistrationLogin", "user");
      Type("TextBoxRegistrationPassword", "abc");
      // With password "abc" the register button must stay disabled.
      Assert.False(Ui(() => Control<Button>("ButtonRegistrationRegistration").Enabled));
      Register();
      Click("ButtonRegistrationRegistration");
      // Registering the same login again makes the stub answer "1".
      Assert.Equal(Text("RegistrationLoginIsBusy"), Message());
      Type("TextBoxRegistrationLogin", "other");
      Click("ButtonRegistrationRegistration");
      Assert.Equal(Text("RegistrationLimit"), Message());
    }

    [Fact]
    public void LogInWarnsWithoutAServerRefusesAWrongPasswordAndGoesOnToTheFiles()
    {
      StartServer();
      StartLauncher();
      WaitForServers();
      Register();
      // Index -1 clears the selection, so the warning comes before any request is sent.
      Ui(() => Control<ComboBox>("ComboBoxLoginServer").SelectedIndex = -1);
      LogIn("wrong");
      Assert.Equal(Text("GameServerNotSelected"), Message());
      Ui(() => Control<ComboBox>("ComboBoxLoginServer").SelectedIndex = 0);
      Click("ButtonLoginLogin");
      Assert.Equal(Text("AuthorizationInvalidLoginOrPassword"), Message());
      LogIn("pass");
      // The stub logs request fields joined by spaces, so this line shows the file list request
      // for Alpha after a successful login.
      WaitFor(() => Log("Request 3 Alpha").Length > 0);
      Assert.True(MainThread.Join(30000));
    }

    [Fact]
    public void UpdateDownloadsTheMissingAndWrongFilesOnly()
    {
      // game.exe нет, у classic.ini другая CRC32, en.txt без хэша: другой текст того же размера остается
      Directory.CreateDirectory("IgProject/Alpha/lang");
      Directory.CreateDirectory("IgProject/Alpha/ui");
      File.WriteAllText("IgProject/Alpha/lang/en.txt", "Hello, World!\n");
      File.WriteAllText("IgProject/Alpha/ui/classic.ini", "window=red!\n");
      StartServer();
      StartLauncher();
      WaitForServers();
      List<string> statuses = new List<string>();
      Label status = Control<Label>("LabelMainStatus");
      // The handler runs on the UI thread and records every intermediate status, not only the last
      // one.
      Ui(() => status.TextChanged += (sender, e) => statuses.Add(status.Text));
      Register();
      LogIn("pass");
      Assert.True(MainThread.Join(30000));

      // en.txt is absent from the log because the stub gives .txt files an empty hash and the size
      // matches; lines are sorted because download order is not fixed.
      Assert.Equal(new[] { "GET /Alpha/game.exe", "GET /Alpha/ui/classic.ini" }, Log("GET").OrderBy(line => line));
      Assert.Equal("Hello, World!\n", File.ReadAllText("IgProject/Alpha/lang/en.txt"));
      Assert.Equal(File.ReadAllBytes(Path.Combine(Mirror, "ui/classic.ini")), File.ReadAllBytes("IgProject/Alpha/ui/classic.ini"));
      Assert.Equal(File.ReadAllBytes(Path.Combine(Mirror, "game.exe")), File.ReadAllBytes("IgProject/Alpha/game.exe"));
      // Three checked out of three matches the number of files in mirror/Alpha.
      Assert.Contains(Text("CheckingGameFilesProgress", 3, 3), statuses);
      // Regex.Escape turns "{0}" into "\{0}", which is replaced by ".+"; e.g. "Got {0} of {1}"
      // becomes "^Got\ .+\ of\ .+$". Only one-digit placeholders are matched.
      string progress = "^" + Regex.Replace(Regex.Escape(Strings.GetString("DownloadingGameFilesProgress")), @"\\\{\d}", ".+") + "$";
      Assert.Contains(statuses, text => Regex.IsMatch(text, progress));
    }

    [Fact]
    public void LaunchStartsTheGameWithTheChosenLanguageAndCloses()
    {
      // Файлы игры уже на месте: ничего не скачивается
      foreach (string file in Directory.GetFiles(Mirror, "*", SearchOption.AllDirectories))
      {
        // Substring keeps the leading separator, so mirror/Alpha/ui/classic.ini maps to
        // IgProject/Alpha/ui/classic.ini.
        string path = "IgProject/Alpha" + file.Substring(Mirror.Length);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.Copy(file, path);
      }
      Settings["Language"] = "en";
      // With the Default interface the expected command line has only the stub's "+login user" and
      // the language option.
      Settings["Interface"] = "Default";
      StartServer();
      StartLauncher();
      WaitForServers();
      Register();
      LogIn("pass");
      Assert.True(MainThread.Join(30000));

      // The game runs as its own process after the launcher exits, so its command_line.txt appears
      // later and has to be polled.
      WaitFor(() => File.Exists("IgProject/Alpha/command_line.txt"));
      Assert.Equal("+login user +g_language en", File.ReadAllText("IgProject/Alpha/command_line.txt"));
      Assert.Empty(Log("GET"));
    }

    [Fact]
    public void ChoicesAreRememberedAndTheServersOptionsListed()
    {
      StartServer();
      StartLauncher();
      WaitForServers();
      Type("TextBoxLoginLogin", "user");
      Type("TextBoxLoginPassword", "pass");
      // Index 1 is Beta, whose lang and ui folders hold de and dark, listed after "Default".
      Ui(() => Control<ComboBox>("ComboBoxLoginServer").SelectedIndex = 1);
      Assert.Equal(new object[] { "Default", "de" }, Items("ComboBoxLoginLanguage"));
      Assert.Equal(new object[] { "Default", "dark" }, Items("ComboBoxLoginInterface"));
      Ui(() => Control<ComboBox>("ComboBoxLoginLanguage").SelectedIndex = 1);
      Ui(() => Control<ComboBox>("ComboBoxLoginInterface").SelectedIndex = 1);
      Restart();
      WaitForServers();
      // Пароль сохранен не в открытом виде
      Assert.NotEqual("pass", Settings["Password"]);
      // The password box must show the original text again after the restart.
      Assert.Equal(new[] { "user", "pass", "Beta", "de", "dark" }, Ui(() => new[] { Control<TextBox>("TextBoxLoginLogin").Text, Control<TextBox>("TextBoxLoginPassword").Text, Selected("ComboBoxLoginServer"), Selected("ComboBoxLoginLanguage"), Selected("ComboBoxLoginInterface") }));
    }

    [Fact]
    public void LauncherLanguageIsSavedAndAppliedAtTheNextStart()
    {
      StartServer();
      StartLauncher();
      WaitForServers();
      // Index 0 must be saved as "ru-RU".
      Ui(() => Control<ComboBox>("ComboBoxSettingsLanguage").SelectedIndex = 0);
      Restart();
      WaitForServers();
      Assert.Equal("ru-RU", Settings["LauncherLanguage"]);
      // Выбранный язык применен: он выбран в списке, при другом языке системы выбора нет
      Assert.Equal(0, Ui(() => Control<ComboBox>("ComboBoxSettingsLanguage").SelectedIndex));
    }
  }
}
