using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace JSD100Lib.Model
{
    /// <summary>
    /// Sends dispatched commands to their units and hands the replies back to them. One worker
    /// thread takes the commands in the order they came, so each reply is read, and paired with
    /// its command, even when nobody waits for it.
    /// </summary>
    internal class JSDIOCP
    {
        private readonly Queue<JSDCommand> _commands = new Queue<JSDCommand>();
        private volatile bool _destroyed;

        public JSDIOCP()
        {
            Thread worker = new Thread(Run);
            worker.Name = "JSDIOCP";
            worker.IsBackground = true;
            worker.Start();
        }

        /// <summary>
        /// Never blocks; after Destroy the command fails at once.
        /// </summary>
        public void DispatchJSDCommand(JSDCommand cmd)
        {
            lock (_commands)
            {
                if (!_destroyed)
                {
                    _commands.Enqueue(cmd);
                    Monitor.Pulse(_commands);
                    return;
                }
            }
            cmd.Complete("", 0);
        }

        /// <summary>
        /// Ends the worker after the command it is on; commands still queued fail.
        /// </summary>
        public void Destroy()
        {
            lock (_commands)
            {
                _destroyed = true;
                Monitor.Pulse(_commands);
            }
        }

        private void Run()
        {
            JSDCommand cmd;
            while ((cmd = Next()) != null)
                Execute(cmd);
        }

        private JSDCommand Next()
        {
            lock (_commands)
            {
                while (_commands.Count == 0 && !_destroyed)
                    Monitor.Wait(_commands);
                if (!_destroyed)
                    return _commands.Dequeue();
                foreach (JSDCommand cmd in _commands)
                    cmd.Complete("", 0);
                _commands.Clear();
                return null;
            }
        }

        /// <summary>
        /// A read that times out is tried again RetryCount times, or until the reply comes when
        /// the command asks for it; a plain timeout is not logged, the caller sees
        /// WaitForResponse false.
        /// </summary>
        private void Execute(JSDCommand cmd)
        {
            Connection connection = cmd.Connection;
            Stopwatch watch = Stopwatch.StartNew();
            string reply = "";
            try
            {
                connection.DiscardInput();
                connection.Send(cmd.ToCommandString());
                connection.Read(ref reply);
                for (int retry = 0; reply.Length == 0 && !_destroyed
                    && (cmd.ShouldRetryRead || retry < connection.RetryCount); retry++)
                {
                    connection.Read(ref reply);
                }
            }
            catch (JSDIOException ex)
            {
                JSDDataSource.Instance.LogException(ex);
            }
            cmd.Complete(reply, watch.ElapsedMilliseconds);
        }
    }
}
