if (condition)
{
}
