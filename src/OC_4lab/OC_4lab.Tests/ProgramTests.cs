/*
 * Two xUnit tests check Program. The first runs the built program under the Unix script utility,
 * waits until its output shows both a queue write and a queue read, sends 'q', and checks the exit
 * code and line formats. The second fills the shared static stack to N-1, holds the private
 * semaphore through reflection, and checks that PushInfoToStack waits for the semaphore, then
 * leaves N items and prints "был отменен". It replaces Program.stack and Console output.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace OC_4lab.Tests
{
    public class ProgramTests
    {
        //запуск программы в терминале: Console.ReadKey не работает с перенаправленным вводом
        [Fact]
        public void ProgramWritesAndReadsRecordsUntilKey()
        {
            var start = new ProcessStartInfo("script")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                StandardOutputEncoding = Encoding.UTF8,
            };
            // script's -q silences its banner, -e passes on the child's exit code so the assertion
            // sees the program's own code, and -c names the command to run.
            start.ArgumentList.Add("-qec");
            start.ArgumentList.Add($"dotnet \"{Path.Combine(AppContext.BaseDirectory, "OC_4lab.dll")}\"");
            // The typescript file goes to /dev/null, so only the live output reaches the test.
            start.ArgumentList.Add("/dev/null");

            var output = new StringBuilder();
            using var process = Process.Start(start);
            // Output lines arrive on another thread, so the buffer is locked both here and when it
            // is read.
            process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();

            string text = "";
            // The loop polls every 100 ms, so it gives up after about 20 seconds if both markers
            // never appear.
            for (int t = 0; t < 200 && !(text.Contains("запись в очередь: Id - ") && text.Contains("чтение из очереди: Id - ")); t++)
            {
                Thread.Sleep(100);
                lock (output) text = output.ToString();
            }
            process.StandardInput.Write('q');
            process.StandardInput.Flush();

            Assert.True(process.WaitForExit(10000));
            Assert.Equal(0, process.ExitCode);
            Assert.Contains("Стек пустой", text);
            Assert.Matches(@"Task\d+; запись в очередь: Id - \d+; Number - 0; количество в стеке: \d+", text);
            Assert.Matches(@"Task\d+;  чтение из очереди: Id - \d+; Number - \d+; количество в стеке: \d+", text);
        }

        [Fact]
        public void WriterWaitsForSemaphoreAndStopsWhenStackHoldsN()
        {
            Program.stack = new Stack<TaskInfo>();
            for (int n = 0; n < Program.N - 1; n++)
                Program.stack.Push(new TaskInfo(0, n));
            var output = new StringWriter();
            Console.SetOut(output);

            var semaphore = (Semaphore)typeof(Program).GetField("semaphore", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            //пока семафор занят, писатель не трогает стек
            semaphore.WaitOne();
            // LongRunning gives the writer its own thread, so its blocking wait does not hold a
            // pool thread.
            var writer = Task.Factory.StartNew(Program.PushInfoToStack, TaskCreationOptions.LongRunning);
            // The 500 ms pause gives the writer time to reach the held semaphore before the count
            // is checked.
            Thread.Sleep(500);
            Assert.Equal(Program.N - 1, Program.stack.Count);
            semaphore.Release();
            Assert.True(writer.Wait(5000));

            Assert.Equal(Program.N, Program.stack.Count);
            Assert.Contains("был отменен", output.ToString());
        }
    }
}
