/*
 * The signed-in user, known only by login; view models share one.
 */
namespace Coruja.Model
{
    public class UsuarioModel
    {
        public string Login { get; set; }
    }
}
