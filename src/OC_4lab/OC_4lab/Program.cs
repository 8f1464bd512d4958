/*
 * Runs two reader tasks and two writer tasks that share one stack, guarded by a single-slot
 * semaphore. Readers start first. After a 100 ms pause, writers begin pushing TaskInfo records
 * numbered from a shared counter. Every task loops with a random delay of 1 to 999 ms per turn.
 * Readers pop and print one record per turn or report an empty stack, and writers stop once the
 * stack holds N records. Main then waits for a key press while the tasks keep working.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;

namespace OC_4lab
{
    class Program
    {
        //стэк для задач
        public static Stack<TaskInfo> stack;

        //количество записей в стэке
        public const int N = 1000;

        // cемафор преграждает доступ в стэку
        static Semaphore semaphore = new Semaphore(1, 1); // Первый уровень означает, что 1 задача имеет доступ к стеку. Второй - 1 задача разрешает открыть семафор
                                                          //прототип Semaphore(int InitialCount, int MaximalCount)
                                                          //InitialCount - количество свободных слотов. 
                                                          //MaximalCount - максимальное число слотов

        public static int recordNumber = 0; //номер записи в стеке

        public static Random random = Random.Shared; //для случайной задержки

        static void Main(string[] args)
        {
            //глобальный стек
            stack = new Stack<TaskInfo>(N);

            //запускаем четыре задачи
            CreateReder1();
            CreateReder2();

            // Readers are already running before any writer exists, so their first turns find the
            // stack empty.
            Thread.Sleep(100);

            CreatWriter1();
            CreatWriter2();

            // Started tasks run on thread-pool background threads, so returning from Main here
            // would end the process and stop them.
            Console.ReadKey();
        }

        //создаем задачу - читатель
        public static void CreateReder1()
        {
            Task reader = new Task(ReadInfoFromStack);
            reader.Start();
        }

        public static void CreateReder2()
        {
            Task reader = new Task(ReadInfoFromStack);
            reader.Start();
        }

        //создаем задачу - писатель
        public static void CreatWriter1()
        {
            Task writer = new Task(PushInfoToStack);
            writer.Start();
        }

        public static void CreatWriter2()
        {
            Task writer = new Task(PushInfoToStack);
            writer.Start();
        }

        public static void ReadInfoFromStack()
        {
            while (true)
            {
                // Only one task at a time, reader or writer, gets past this call, so pops, pushes
                // and counter updates never overlap.
                semaphore.WaitOne();

                if (stack.Count == 0)
                {
                    Console.WriteLine("Стек пустой");
                }
                else
                {
                    TaskInfo info = stack.Pop();
                    Console.WriteLine($"Task{Task.CurrentId};  чтение из очереди: {info}; количество в стеке: {stack.Count}");
                }
                // Released before sleeping so other tasks can use the stack during this reader's
                // delay.
                semaphore.Release();
                Thread.Sleep(random.Next(1, 1000));
            }
        }

        public static void PushInfoToStack()
        {
            while (true)
            {
                semaphore.WaitOne();

                if (stack.Count == N)
                {
                    // The semaphore is released before returning so the remaining tasks are not
                    // blocked forever.
                    semaphore.Release();
                    Console.WriteLine($"Task {Task.CurrentId} был отменен");
                    return;
                }
                else
                {
                    // Task.CurrentId is null outside a task, so 0 is used then. The counter is
                    // read and incremented while the semaphore is held, giving each record a
                    // distinct number 0, 1, 2 and so on.
                    TaskInfo info = new TaskInfo(Task.CurrentId ?? 0, recordNumber);
                    recordNumber++;

                    stack.Push(info);

                    semaphore.Release();
                    Console.WriteLine($"Task{Task.CurrentId}; запись в очередь: {info}; количество в стеке: {stack.Count}");

                    Thread.Sleep(random.Next(1, 1000)); //типа он пишет данные 
                }
            }
        }
    }
}
