/*
 * Sends one packed ISO 8583 message to a host over TCP and waits for its reply. SendMessage drives
 * the exchange: it resolves the host addresses if needed, reconnects through ConnectToServer,
 * writes the packed bytes, reads the length-prefixed reply with ReceiveBuffer, and turns it into a
 * message with ParseReceivedBuffer. The TcpClient and its NetworkStream are instance fields that
 * every method of an instance shares and each connect replaces. Most failures are logged, shown to
 * the user as a snackbar, and returned as a false result.
 */
using MelsaBex.Buffer;
using MelsaBex.Resources.Strings;
using MelsaBex.Shared;
using iso8583;
using System.Net.Sockets;
using System.Net;
using MelsaBex.Data.Transactions;
using MelsaBex.Services.Utils;
using Microsoft.Maui.Controls.Compatibility;

// ROTINA COMUNICAÇÃO CLIENTE e SERVIDOR
namespace MelsaBex.Services.Connection;

/// <summary>
/// Classe responsável pelas comunicações Socket do equipamento
/// </summary>
public class SocketConnection
{
  // Timeout de conexão padrão em milisegundos (30s)
  private const int TIMEOUT_MS = 30000;
  /// <summary>
  /// These two values are put on the socket only after a connect succeeds. TIMEOUT_SEND also bounds
  /// the wait on each write in SendMessage, and TIMEOUT_RECEIVE sets the token lifetime in
  /// ReceiveBuffer.
  /// </summary>
  private const int TIMEOUT_SEND = 45000;
  private const int TIMEOUT_RECEIVE = 20000;

  /// <summary>
  /// Public, static and writable, so a single value is shared by every instance.
  /// </summary>
  public static char FORCE_OPERATION_AUX = (char)48;


  // Cliente socket
  private TcpClient _client;
  /// <summary>
  /// SendMessage takes this from the current client just before writing. ReceiveBuffer reads from
  /// it, so it must be set first.
  /// </summary>
  private NetworkStream _stream;



  /// <summary>
  /// Construtor da classe responsável pelas comunicações Socket
  /// </summary>
  public SocketConnection()
  {
    // Starts with an unconnected client so the Connected check in SendMessage's loop has an object
    // to test before the first ConnectToServer.
    _client = new TcpClient();
  }


  /// <summary>
  /// Destrutor da classe de comunicação Socket
  /// </summary>
  ~SocketConnection()
  {
    _client?.Close();
    _client?.Dispose();
  }



  /// <summary>
  /// Lado Cliente Receber a resposta do servidor atraves de um loop
  /// </summary>
  /// <param name="buffer"> Buffer de byte a ser recido atraves da comunicação </param>
  /// <returns> bool </returns>
  public async Task<bool> ReceiveBuffer(byte[] buffer)
  {

    // Iniciando loop de respostas indicando que o buffer da comunicação foi recebido
    byte[] bcdSize = new byte[2];
    // Reading runs in two phases. First come the two header bytes that give the length, then
    // exactly that many payload bytes, stored from index 0 of buffer. The header itself is not
    // stored.
    int bytesReceived = 0;
    // The socket's ReceiveTimeout does not reach async reads, so the whole reply gets TIMEOUT_RECEIVE here.
    using var cts = new CancellationTokenSource(TIMEOUT_RECEIVE);

    int bytesRead;
    do
    {
      try
      {
        // Each read asks only for the header bytes still missing, so a header that arrives as one
        // byte and then another still assembles. A zero-byte read means the peer closed, and the
        // method returns false.
        bytesRead = await _stream.ReadAsync(bcdSize, bytesReceived, 2 - bytesReceived, cts.Token);
        if (bytesRead == 0) return false;
        bytesReceived += bytesRead;

      }
      catch (SocketException ex)
      {
        _ = LogMessages.ReportError(ex, DebugMessages.Error_SocketExcept);

        DependencyService.Get<IUserDialogs>().SnackbarShow(string.Format(DebugMessages.Dialog_DataReceptionTimeout), 3);


        return false;
      }
      catch (IOException ioEx)
      {

        if (ioEx.InnerException is SocketException socketEx && socketEx.SocketErrorCode == SocketError.TimedOut)
        {
          _ = LogMessages.ReportError(ioEx, DebugMessages.TimeOut);
          DependencyService.Get<IUserDialogs>().SnackbarShow(DebugMessages.Dialog_DataReceptionTimeout, 3);
        }
        else
        {
          _ = LogMessages.ReportError(ioEx, DebugMessages.Error_TrySend);
          DependencyService.Get<IUserDialogs>().SnackbarShow(DebugMessages.Dialog_NetworkError, 3);

        }

        return false;
      }
      catch (Exception ex)
      {
        // When the token cancels after 20 s, the read throws an OperationCanceledException, which
        // is caught here.
        _ = LogMessages.ReportError(ex, DebugMessages.Error_SocketExcept);
        DependencyService.Get<IUserDialogs>().SnackbarShow(DebugMessages.Dialog_FailureDataReception, 3);

        return false;
      }

      // Blocks the calling thread for 30 ms between reads.
      Thread.Sleep(30);
    }
    while (bytesReceived < 2);

    // The high byte comes first: 0x01 0x2C gives 1*256 + 44 = 300 payload bytes. The largest
    // possible value is 65535.
    int _size = bcdSize[0] * 256 + bcdSize[1];
    // A declared size larger than the target array is refused before any payload is read. For
    // example, 5000 fails against the 4096-byte array that SendMessage passes.
    if (_size > buffer.Length)
    {
      _ = LogMessages.ReportError($"{DebugMessages.Dialog_FailureDataReception} - {_size}");
      DependencyService.Get<IUserDialogs>().SnackbarShow(DebugMessages.Dialog_FailureDataReception, 3);

      return false;
    }
    int lenBuffer = _size;


    bytesReceived = 0;
    do
    {
      try
      {
        // Each read asks for the remaining count at the current offset. Offset plus count
        // therefore never passes _size, and no bytes beyond the declared size are taken from the
        // stream.
        bytesRead = await _stream.ReadAsync(buffer, bytesReceived, lenBuffer, cts.Token);
        // With a declared size of zero this check is skipped, and the loop ends after one pass
        // with lenBuffer at 0.
        if (bytesRead == 0 && lenBuffer > 0) return false;
        bytesReceived += bytesRead;
        lenBuffer -= bytesRead;

      }
      catch (SocketException ex)
      {
        _ = LogMessages.ReportError(ex, DebugMessages.Error_SocketExcept);
        DependencyService.Get<IUserDialogs>().SnackbarShow(DebugMessages.Dialog_DataReceptionTimeout, 3);

        return false;
      }
      catch (IOException ioEx)
      {

        if (ioEx.InnerException is SocketException socketEx && socketEx.SocketErrorCode == SocketError.TimedOut)
        {
          _ = LogMessages.ReportError(ioEx, DebugMessages.TimeOut);
          DependencyService.Get<IUserDialogs>().SnackbarShow(DebugMessages.Dialog_DataReceptionTimeout, 3);
        }
        else
        {
          _ = LogMessages.ReportError(ioEx, DebugMessages.Error_TrySend);
          DependencyService.Get<IUserDialogs>().SnackbarShow(DebugMessages.Dialog_NetworkError, 3);
        }

        return false;
      }
      catch (Exception ex)
      {
        _ = LogMessages.ReportError(ex, DebugMessages.Error_SocketExcept);
        DependencyService.Get<IUserDialogs>().SnackbarShow(DebugMessages.Dialog_FailureDataReception, 3);

        return false;
      }

      Thread.Sleep(30);

    }
    while ((buffer.Length != lenBuffer) && (lenBuffer > 0));

    // Bytes of buffer past the payload keep whatever they held before the call.
    return true;
  }




  /// <summary>
  /// Conexão do socket entre Cliente e servidor
  /// </summary>
  public async Task<bool> ConnectToServer(IPAddress address)
  {
    try
    {
      // Each call discards the previous client and builds a new one, because a closed TcpClient
      // cannot be connected again.
      if (_client != null)
      {
        _client.Close();
        _client.Dispose();
      }


      _client = new TcpClient();

      using var cts = new CancellationTokenSource(TimeSpan.FromMilliseconds(TIMEOUT_MS)); // 30 segundos
      // The port is parsed from frame.config.HostPort on every call. A non-numeric value throws
      // inside the try and ends in the general catch. The token aborts the connect after 30 s,
      // which arrives as an OperationCanceledException.
      await _client.ConnectAsync(address, int.Parse(frame.config.HostPort), cts.Token);
    }
    catch (OperationCanceledException e)
    {
      _ = LogMessages.ReportError(e, DebugMessages.TimeOut);
      DependencyService.Get<IUserDialogs>().SnackbarShow(DebugMessages.Dialog_TimeOut, 3);

      return false;
    }
    catch (SocketException e)
    {
      _ = LogMessages.ReportError(e, DebugMessages.Error_SocketExcept);

      DependencyService.Get<IUserDialogs>().SnackbarShow(DebugMessages.Dialog_ConnectionError, 3);

      return false;
    }
    catch (Exception e)
    {
      _ = LogMessages.ReportError(e, DebugMessages.Dialog_UnexpectedError);
      DependencyService.Get<IUserDialogs>().SnackbarShow(DebugMessages.Dialog_UnexpectedError, 3);

      return false;
    }

    if (!_client.Connected)
    {
      // The log entry includes the address and port that were tried.
      _ = LogMessages.ReportError($"{DebugMessages.Dialog_ConnectionFailure} - {address.ToString()} | HostPort: {frame.config.HostPort}");

      DependencyService.Get<IUserDialogs>().SnackbarShow(DebugMessages.Dialog_ConnectionFailure, 3);

      return false;
    }
    // These timeouts are set only after a successful connect, so each new client gets them again.
    _client.SendTimeout = TIMEOUT_SEND;
    _client.ReceiveTimeout = TIMEOUT_RECEIVE;
    return true;
  }



  /// <summary>
  /// Realiza a transmissão da message e recebe dados de retorno
  /// </summary>
  public async Task<(isoMessage, bool)> SendMessage(isoMessage message, int trnType)
  {
    // Host addresses are resolved on first use. The loop below alternates between
    // Helper.ipAddress1 and Helper.ipAddress2.
    if (Helper.ipAddress1 == null)
    {
      Helper.TranslateHostIp();
    }

    isoMessage MessageRec = null;
    bool success = false;
    byte[] BReceived;

    try
    {
      _ = LogMessages.WriteInfo(DebugMessages.Process_Begin);
      BufferSender bufferSender = new BufferSender();
      // Runs before packForTransmission, so anything it sets on message is included in the packed
      // bytes.
      bufferSender.SetDefaultBits(message, trnType);

      // A single 4096-byte array holds the reply. ReceiveBuffer refuses any declared length larger
      // than this.
      BReceived = new byte[4096];

      // Makes up to four connect attempts: i = 0 and 2 use ipAddress1, and i = 1 and 3 use
      // ipAddress2. Only a failed connect moves on to the next i. Once connected, every outcome
      // returns or breaks, so the message is sent at most once.
      for (int i = 0; i < 4; i++)
      {

        if (_client.Connected) _client.Close();
        bool connected = await ConnectToServer(i % 2 == 0 ? Helper.ipAddress1 : Helper.ipAddress2);

        if (connected)
        {

          byte[] buffer = message.packForTransmission();
          try
          {
            _stream = _client.GetStream();

            // Blocks for up to 45 s waiting for the write to finish. If it times out, the method
            // returns failure without showing a snackbar.
            var sendCompleted = _stream.WriteAsync(buffer, 0, buffer.Length).Wait(TIMEOUT_SEND);

            if (!sendCompleted)
            {
              // O timeout ocorreu antes do envio ser concluído
              _ = LogMessages.ReportError(App.msgErr.GetValueOrDefault(App.ErrEnumOf(App.ErrMSGS.ENVIAR_DADOS)));
              return (null, false);
            }
            await Task.Delay(30);
          }
          catch (SocketException ex)
          {
            _ = LogMessages.ReportError(ex, DebugMessages.Error_SocketExcept);

            DependencyService.Get<IUserDialogs>().SnackbarShow(DebugMessages.Dialog_DataReceptionTimeout, 3);

            return (null, false);
          }
          catch (IOException ioEx)
          {
            if (ioEx.InnerException is SocketException socketEx && socketEx.SocketErrorCode == SocketError.TimedOut)
            {
              _ = LogMessages.ReportError(ioEx, DebugMessages.TimeOut);

              DependencyService.Get<IUserDialogs>().SnackbarShow(DebugMessages.Dialog_DataReceptionTimeout, 3);

            }
            else
            {
              _ = LogMessages.ReportError(ioEx, DebugMessages.Error_TrySend);

              DependencyService.Get<IUserDialogs>().SnackbarShow(DebugMessages.Dialog_NetworkError, 3);
            }

            return (null, false);
          }
          catch (Exception ex)
          {
            _ = LogMessages.ReportError(ex, DebugMessages.Error_SocketExcept);

            DependencyService.Get<IUserDialogs>().SnackbarShow(DebugMessages.Dialog_FailureDataReception, 3);

            return (null, false);
          }

          // Receber buffer
          bool resp = await ReceiveBuffer(BReceived);

          if (!resp) return (null, false);

          _ = LogMessages.WriteInfo(DebugMessages.Process_End);

          // Parser do dado recebido
          MessageRec = ParseReceivedBuffer(MessageRec, BReceived, i);

          if (MessageRec == null)
          {
            _ = LogMessages.ReportError(DebugMessages.Dialog_InvalidIsoMessage);

            DependencyService.Get<IUserDialogs>().SnackbarShow(DebugMessages.Dialog_InvalidIsoMessage, 3);

            return (null, false);
          }



          // Both branches leave the loop. success becomes true only when SuccessfulBit39Message
          // accepts the reply; otherwise the parsed reply is dropped and (null, false) is
          // returned.
          if (!bufferSender.SuccessfulBit39Message(MessageRec))break;
          else 
          {
            success = true;
            break;
          }

        }
      }

      return success ? (MessageRec, true) : (null, false);
    }
    catch (SocketException ex)
    {
      DependencyService.Get<IUserDialogs>().SnackbarShow($"{ex.Message} - COD {ex.ErrorCode}", 3);

      _ = LogMessages.ReportError(ex, DebugMessages.Error_SocketExcept);
      return (null, false);
    }
    finally
    {
      // Runs on every exit, including the early returns, so the connection is closed after each
      // exchange. Clearing the locals does not affect a tuple that has already been returned.
      _client?.Close();

      MessageRec = null;
      BReceived = null;
      _ = LogMessages.WriteInfo(DebugMessages.Process_End);
    }
  }




  /// <summary>
  /// Faz o Parser do buffer Recebido
  /// </summary>
  private isoMessage ParseReceivedBuffer(isoMessage MessageRec, byte[] BReceived, int i)
  {
    // The incoming MessageRec is overwritten. A successful result is the shared
    // AppISO8583._iso8583 object, created on first use through InitFields, so SendMessage hands
    // back that same shared reference.
    MessageRec = null;

    if (AppISO8583._iso8583 == null)
    {
      AppISO8583.InitFields();
    }
    MessageRec = AppISO8583._iso8583;

    // If Parse fails, the error is logged and null is returned, and SendMessage then reports an
    // invalid ISO message.
    if (!MessageRec.Parse(BReceived))
    {
      if (i == 1)
      {
        DependencyService.Get<IUserDialogs>().SnackbarShow(DebugMessages.Dialog_ReceivedData, 3);
      }


      _ = LogMessages.WriteError(DebugMessages.Error_UnpackBuffer);
      return (null);
    }

    return (MessageRec);

  }

}
