namespace Galmeria.Phoenix.BusinessLogic.TransformationEngine
{
}
