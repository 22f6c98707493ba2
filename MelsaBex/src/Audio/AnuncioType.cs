namespace MelsaBex.Audio;

/// <summary>Kind of announcement a snackbar makes: success (green) or error (red).</summary>
public enum AnuncioType
{
    Sucesso,
    Erro
}
