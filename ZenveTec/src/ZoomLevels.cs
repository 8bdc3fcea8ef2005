namespace ZenveTec
{
}
