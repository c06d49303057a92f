while (condition)
{
}
