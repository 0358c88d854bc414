/*
 * Holds a prompt string, an echo flag and a response string; the parameterless constructor leaves
 * them at null, false and null, and each property reads or writes its field directly with no
 * checks.
 */
namespace Xceed.SSH.Client
{
  public class KeyboardInteractiveRequest
  {
    private string m_prompt;
    private bool m_echo;
    private string m_response;

    public KeyboardInteractiveRequest()
    {
    }

    public KeyboardInteractiveRequest( string prompt, bool echo, string response )
    {
      m_prompt = prompt;
      m_echo = echo;
      m_response = response;
    }

    public string Prompt
    {
      get
      {
        return m_prompt;
      }
      set
      {
        m_prompt = value;
      }
    }

    public bool Echo
    {
      get
      {
        return m_echo;
      }
      set
      {
        m_echo = value;
      }
    }

    public string Response
    {
      get
      {
        return m_response;
      }
      set
      {
        m_response = value;
      }
    }
  }
}
